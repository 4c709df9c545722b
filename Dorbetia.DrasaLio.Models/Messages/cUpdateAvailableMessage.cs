/*
 * MvvmCross messenger payload for an available update, carrying whether a button was pressed.
 */
namespace Dorbetia.DrasaLio.Models.Messages
{
	using MvvmCross.Plugin.Messenger;

	public class cUpdateAvailableMessage : MvxMessage
	{
		public cUpdateAvailableMessage(object sender, bool pbPressed) : base(sender)
		{
			ButtonPressed = pbPressed;
		}
		public bool ButtonPressed { get; private set; }
	}
}
