/*
 * Each frame, also in edit mode, sets this renderer's shared material queue to the widget draw
 * call's queue plus rendererOffset, layering it among the UI.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIEffectQueue : MonoBehaviour
{
	public UIWidget basewidget;
	public int rendererOffset = 0;
	public bool runOnce = false;
	
	void Update ()
	{
		Renderer rend = renderer;
		
		if (!basewidget)
		{
			basewidget = GetComponent<UIWidget>();
		}
		
		if (basewidget && basewidget.drawCall && rend)
		{
			int queue = basewidget.drawCall.renderQueue + rendererOffset;
			
			if (queue > 0)
			{
				rend.sharedMaterial.renderQueue = queue;
			}
		}
		
		if (runOnce && Application.isPlaying)
		{
			enabled = false;
		}
	}
}
