// Stand-in for Microsoft-WindowsAPICodePack-Shell 1.1.5 (CommonOpenFileDialog), which the registry here
// does not serve: WPF's own folder dialog does the work.
using System;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
	public enum CommonFileDialogResult
	{
		None,
		Ok,
		Cancel
	}

	/// <summary>
	/// Picks a folder; only folder picking is supported.
	/// </summary>
	public sealed class CommonOpenFileDialog : IDisposable
	{
		public bool IsFolderPicker { get; set; }

		public string InitialDirectory { get; set; }

		public string FileName { get; private set; }

		public CommonFileDialogResult ShowDialog()
		{
			var loDialog = new OpenFolderDialog { InitialDirectory = InitialDirectory };
			if (loDialog.ShowDialog() != true)
			{
				return CommonFileDialogResult.Cancel;
			}
			FileName = loDialog.FolderName;
			return CommonFileDialogResult.Ok;
		}

		public void Dispose()
		{
		}
	}
}
