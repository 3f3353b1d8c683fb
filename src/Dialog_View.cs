/*
 * Two-button modal view. show raises the UI camera's depth to 100 and animates in, and hide
 * restores the depth read in Awake and animates out. Going back or disabling the object destroys
 * it.
 */
using UnityEngine;
using TorleVan.UI;

public class Dialog_View : UIInterface {
	public delegate void DialogCancel();
	public delegate void DialogAction();
	
	private Camera _uicamera;
	public Animator animator;
	private bool infoVisible;
	
	private Dialog_Model model;

	private int uiCameraDepth = 80;
	
	public bool InfoVisible
	{
		get { return infoVisible; }
		set
		{
			infoVisible = value;
			animator.SetBool ("visible", infoVisible);
		}
	}

	void Awake()
	{	
		model = new Dialog_Model(this);
		initContext (model);

		infoVisible = animator.GetBool("visible");	
		_uicamera = NGUITools.FindCameraForLayer(8);
		// Unity never calls a lower-case start; the depth is read here, before show raises it.
		start();
	}

	void start()
	{
		uiCameraDepth = (int)_uicamera.depth;
		// The camera depth is truncated to int, and a read of 0 falls back to 80, so hide never
		// restores a depth of 0.
		if(uiCameraDepth == 0)
		{
			uiCameraDepth = 80;
		}
	}

	public void setMsg(string msg,DialogCancel cancel,DialogAction action)
	{
		// setMsg called before Awake has built the model does nothing.
		if (model == null) 
		{
			return ;
		}

		model.Msg = msg;
		model.cancel = cancel;
		model.action = action;
	}
	
	public override void back ()
	{
	    Destroy(this.gameObject);
	}

	public override void show ()
	{
		_uicamera.depth = 100f;
		InfoVisible = true;
		base.show ();
	}

	public override void hide ()
	{
		_uicamera.depth = uiCameraDepth;
		InfoVisible = false;
		base.hide ();
	}
	

		
	void OnDisable()
	{
	    Destroy(this.gameObject);
	}

	void Update()
	{

	}
}
