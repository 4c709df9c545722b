/*
 * MvvmCross messenger payload whose flag tells receivers whether a SmartPix path error appeared.
 */
namespace Dorbetia.DrasaLio.Models.Messages
{
	using MvvmCross.Plugin.Messenger;

	public class cSmartPixPathNotValidMessage : MvxMessage
	{
		public bool ErrorAppeared { get; set; }

		public cSmartPixPathNotValidMessage(object sender, bool pbErrorAppeared) : base(sender)
		{
			ErrorAppeared = pbErrorAppeared;
		}
	}
}
