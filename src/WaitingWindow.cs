/*
 * Tints the background panel with the scene fill color while keeping the panel's own alpha, then
 * runs the base Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitingWindow : CenterWindow
{
	[Space]
	public Text message;

	protected override void Start ()
	{
		Image panel = background.GetComponent<Image>();
		Color color = ScenesManager.instance.fill.color;
		color.a = panel.color.a;
		panel.color = color;

		base.Start();
	}
}
