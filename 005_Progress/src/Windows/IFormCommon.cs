/*
 * Shared form behaviour: remembering the previous window state, choosing whether a dialog is
 * disposed on close, and toggling the wait and enabled states.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Progress.Windows
{
    public interface IFormCommon
    {
        FormWindowState PreviousState { get; set; }
		bool DisposeDialogOnClose { get; set; }		
		/// <summary>
		/// Unlike EnableForm, which takes a bool, this method receives its DisableForm flag as an
		/// int.
		/// </summary>
		void SetWaitState(int DisableForm);
		void EnableForm(bool EnableForm);
	}
}
