using UnityEngine;

public static class RectTransformUtils
{
	//===========================================================================================
	public static float GetHeight(RectTransform rectTransform)
	{
		// The height set on the rect itself, as with anchors that do not stretch it.
		return rectTransform.sizeDelta.y;
	}

	//-------------------------------------------------------------------------------------------
	public static void SetHeight(RectTransform rectTransform, float height)
	{
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
	}
}
