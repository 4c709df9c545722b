/*
 * MvvmCross messenger payload reporting a finished transfer as two counts: entries found on the
 * pen and entries transferred.
 */
namespace Dorbetia.DrasaLio.Models.Messages
{
	using MvvmCross.Plugin.Messenger;

	public class cTransferCompleteMessage : MvxMessage
	{
		public cTransferCompleteMessage(object sender, int piEntrieOnPen, int piTransfered) : base(sender)
		{
			this.EntrieOnPen = piEntrieOnPen;
			this.Transfered = piTransfered;
		}

		public int EntrieOnPen { get; private set; }
		public int Transfered { get; private set; }

	}

}
