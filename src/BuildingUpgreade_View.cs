/*
 * Hosts the upgrade panel: it builds its model on Awake, toggles visibility through the animator
 * with sounds, and refreshes the model on each show.
 */
using UnityEngine;
using TorleVan.UI;
public class BuildingUpgreade_View : UIInterface
{
    BuildingUpgreade_Model model;
    bool infoVisible = false;

    public Animator animator;

    public bool InfoVisible
    {
        set
        {
            infoVisible = value;
            animator.SetBool("visible", infoVisible);
            if (infoVisible)
                SoundKit.playSound("window_open");
            else
                SoundKit.playSound("window_close");
        }
        get { return infoVisible; }
    }

    void Awake()
    {
        model = new BuildingUpgreade_Model(this);
        initContext(model);
        infoVisible = animator.GetBool("visible");
    }

    /// <summary>
    /// Left empty, so back does nothing for this panel.
    /// </summary>
    public override void back()
    {
    }

    public override void show()
    {
        InfoVisible = true;
        // Guards against show running before Awake has created the model.
        if (model != null)
        {
            model.refresh();
        }
        base.show();
    }

    public override void hide()
    {
        InfoVisible = false;
        base.hide();
    }
}
