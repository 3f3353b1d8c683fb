/*
 * Draws a flat circle of radius m_Radius in the local XZ plane with this object's LineRenderer,
 * both on Start and whenever Radius is set. Points are spaced m_Theta radians apart, and the first
 * point is repeated at the end to close the loop.
 */
using UnityEngine;
using System.Collections;

public class LocationMark : MonoBehaviour {
	
	public float m_Theta = 0.01f;
	public float m_Radius = 1.0f;
	
	public float startWidth = 0.1f;
	public float endWidth = 0.1f;
	
	public float Radius
	{
		get{
			return m_Radius;
		}
		set{
			m_Radius = value;
			drawLocationMark(m_Radius,startWidth,endWidth);
		}
	}

	// Use this for initialization
	void Start () {
		drawLocationMark(m_Radius,startWidth,endWidth);
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Sets _Color on this object's renderer material.
	/// </summary>
	public void setColor(Color c){
		GetComponent<Renderer> ().material.SetColor ("_Color", c);
	}
	
	public void drawLocationMark(float m_Radius,float startWidth,float endWidth)
	{
		LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();

		if(lineRenderer == null)
		{
			Debug.LogWarning(" lingrander null ");
			return;
		}
		
		float x;
		float z;
		
		lineRenderer.SetWidth(startWidth,endWidth);
		
		// The step has a floor so the loop stays finite, and the raised value is stored back in
		// the field.
		if(m_Theta < 0.0001f)
		{
			m_Theta = 0.0001f;
		}

		System.Collections.ArrayList vertices = new System.Collections.ArrayList();
		
		float max_radius = Mathf.PI * 2f;
		// Example: a step of 0.01 gives about 629 points from 0 up to 2π, plus the closing copy.
		for (float theta = 0; theta < max_radius; theta += m_Theta)
		{			
			x = m_Radius * Mathf.Cos(theta);
			z = m_Radius * Mathf.Sin(theta);
			
			Vector3 pos = new Vector3(x, 0, z);
			
			vertices.Add(pos);
		}
		
		vertices.Add(vertices[0]);
		
		int iCount = vertices.Count;
		
		lineRenderer.SetVertexCount(iCount);
		for(int i=0; i<iCount; i++)
		{
			lineRenderer.SetPosition(i, (Vector3)vertices[i]);
		}
	}
}
