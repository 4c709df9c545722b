using System;
using System.Threading.Tasks;
using System.Windows;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.UI.Wpf.Dialog;
using static Dorbetia.DrasaLio.Models.Messages.cLoggingMessages;

namespace Dorbetia.DrasaLio.UI.Wpf.Services
{
	/// <summary>
	/// Shows the program's dialogs. The scheduler calls from pool threads, so each dialog runs
	/// modally on the UI dispatcher, owned by the main window when it is shown; results are what
	/// the dialog's DialogResult says.
	/// </summary>
	internal class cDialogService : IDialogService
	{
		public Task<bool> DisplayMessage(string ptTitle, string ptMessage, bool pbDisplayCancel)
		{
			return ShowModal(poOwner => new Message(ptTitle, ptMessage, pbDisplayCancel, poOwner).ShowDialog() == true);
		}

		public Task<bool> UpdateAvailable(string ptTitle, string ptMessage, bool pbDisplayCancel)
		{
			return ShowModal(poOwner => new Dialog.UpdateAvailable(ptTitle, ptMessage, pbDisplayCancel, poOwner).ShowDialog() == true);
		}

		public Task<bool> TransferSuccessful(int piEntriesOnPen, int piEntriesTransfered)
		{
			return ShowModal(poOwner => new TransferCompleted(piEntriesOnPen, piEntriesTransfered, poOwner).ShowDialog() == true);
		}

		/// <summary>
		/// Returns whether OK was pressed, with the selected insulin type; the pen error is shown as
		/// its status text, none for ST_OK.
		/// </summary>
		public Task<Tuple<bool, eInsulinUsageType>> GetInsulinTypeUsage(string ptSerialNumber, eInsulinUsageType peInsulinUsageType,
																		 int piEntriesOnPen, eStatusField pePenError)
		{
			return ShowModal(poOwner =>
			{
				string tPenError = pePenError == eStatusField.ST_OK ? string.Empty : GetStatusMessage((int)pePenError);
				var oDialog = new TransferringData(ptSerialNumber, peInsulinUsageType, piEntriesOnPen, tPenError, poOwner);
				bool bOk = oDialog.ShowDialog() == true;
				return Tuple.Create(bOk, oDialog.SelectedInsulinUsageType.Value);
			});
		}

		private static Task<T> ShowModal<T>(Func<Window, T> poShowDialog)
		{
			return Application.Current.Dispatcher.InvokeAsync(() =>
			{
				Window oMainWindow = Application.Current.MainWindow;
				return poShowDialog(oMainWindow is not null && oMainWindow.IsVisible ? oMainWindow : null);
			}).Task;
		}
	}
}
