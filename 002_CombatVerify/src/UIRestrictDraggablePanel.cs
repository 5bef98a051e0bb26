using UnityEngine;

// A draggable panel with a restrict range (x,y centre; z,w width and height, like UIPanel.clipRange) that RestrictControl sizes to the content.
public class UIRestrictDraggablePanel : UIDraggablePanel
{
	public Vector4 restrictRange;
}
