/*
 * MvvmCross messenger payload describing a pen and/or pad connection change. Each constructor
 * fills a different subset of the state and sets HasPenStateChanged and HasPadStateChanged, so
 * receivers know which parts of the message apply.
 */
namespace Dorbetia.DrasaLio.Models.Messages
{
	using MvvmCross.Plugin.Messenger;

	public class cConnectionStateChangedMessage : MvxMessage
	{
		public cConnectionStateChangedMessage(object poSender, bool pbPenConnected, string ptPenSerialNumber, bool pbPadConnected, bool pbPenReading)
			: base(poSender)
		{
			this.HasPadStateChanged = true;
			this.HasPenStateChanged = true;
			this.PenConnected = pbPenConnected;
			this.PadConnected = pbPadConnected;
			this.PenSerialNumber = ptPenSerialNumber;
			this.IsPenReading = pbPenReading;

		}

		/// <summary>
		/// IsPenReading is fixed to false here. Only the five-argument form can report an active
		/// read.
		/// </summary>
		public cConnectionStateChangedMessage(object poSender, bool pbPenConnected, string ptPenSerialNumber, bool pbPadConnected)
			: base(poSender)
		{
			this.HasPadStateChanged = true;
			this.HasPenStateChanged = true;
			this.PenConnected = pbPenConnected;
			this.PadConnected = pbPadConnected;
			this.PenSerialNumber = ptPenSerialNumber;
			this.IsPenReading = false;

		}

		/// <summary>
		/// Pen-only form: HasPadStateChanged is false and PadConnected stays at its default false.
		/// Receivers can use the flag to ignore the pad state.
		/// </summary>
		public cConnectionStateChangedMessage(object poSender, bool pbPenConnected, string ptPenSerialNumber)
			: base(poSender)
		{
			this.HasPadStateChanged = false;
			this.HasPenStateChanged = true;
			this.PenConnected = pbPenConnected;
			this.PenSerialNumber = ptPenSerialNumber;
			this.IsPenReading = false;

		}

		/// <summary>
		/// Pad-only form still sets HasPenStateChanged to true, so it also reports the pen as
		/// disconnected with an empty serial number.
		/// </summary>
		public cConnectionStateChangedMessage(object poSender, bool pbPadConnected)
			: base(poSender)
		{
			this.HasPadStateChanged = true;
			this.HasPenStateChanged = true;
			this.PenSerialNumber = "";
			this.PenConnected = false;
			this.PadConnected = pbPadConnected;
			this.IsPenReading = false;
		}

		public bool HasPenStateChanged { get; internal set; }
		public bool HasPadStateChanged { get; internal set; }

		public bool PenConnected { get; internal set; }

		public bool PadConnected { get; internal set; }

		public string PenSerialNumber { get; internal set; }
		public bool IsPenReading { get; internal set; }
	}

}
