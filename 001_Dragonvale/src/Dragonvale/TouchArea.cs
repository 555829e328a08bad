using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dragonvale
{
	/// <summary>
	/// allows uGUI panels to accept touch and keyboard/mouse events, without
	/// blocking clicks on other uGUI elements beneath. 
	/// 
	/// We earlier tried a clear-color Image, but even with raycastTarget off
	/// it will still block touch events and subcanvases. 
	/// </summary>
	public class TouchArea : Graphic
	{
		/// <summary>
		/// Draws nothing, so the area can take events and raycasts without rendering any pixels.
		/// </summary>
		[Obsolete]
		protected override void OnFillVBO(System.Collections.Generic.List<UIVertex> vbo)
		{
		}
	}
}
