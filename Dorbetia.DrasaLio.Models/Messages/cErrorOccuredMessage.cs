/*
 * MvvmCross messenger payload that reports an error category from eErrorType, whose only member is
 * PenReadingError.
 */
namespace Dorbetia.DrasaLio.Models.Messages
{
	using MvvmCross.Plugin.Messenger;

	public class cErrorOccuredMessage : MvxMessage
	{
		public cErrorOccuredMessage(object sender, eErrorType peErrorType) : base(sender)
		{
			ErrorType = peErrorType;
		}

		public enum eErrorType
		{
			PenReadingError,
		}

		public eErrorType ErrorType { get; private set; }
	}

}
