/*
 * Forwards presses of the exported button to the method named by callbackName on scriptNode, so
 * the scene picks the handler.
 */
using Godot;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;

public partial class textureButtonScript : TextureButton
{
	[Export]
	public TextureButton button;
	[Export]
	public Control scriptNode;
	[Export]
	public string callbackName;
	public override void _Ready()
	{
		button.Pressed += _OnButtonPressed;
	}

	private void _OnButtonPressed()
	{
		// The method is looked up by name at run time and is called with no arguments.
		scriptNode.Call(callbackName);
	}
}
