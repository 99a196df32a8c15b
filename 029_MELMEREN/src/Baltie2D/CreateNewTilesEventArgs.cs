/*
 * Cancellable event data that carries a bank number and a file name; both are plain settable
 * fields with no checks, and Cancel comes from CancelEventArgs.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Speech.Synthesis;
using System.Speech.Synthesis.TtsEngine;

namespace MELMEREN.Baltie2D
{
	public class CreateNewTilesEventArgs : CancelEventArgs
	{
		int bank;
		public int Bank
		{
			get
			{
				return bank;
			}
			set
			{
				bank = value;
			}
		}

		string fileName;
		public string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				fileName = value;
			}
		}
	}
}
