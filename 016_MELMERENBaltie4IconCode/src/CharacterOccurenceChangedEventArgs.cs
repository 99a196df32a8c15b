/*
 * Event data that carries an integer occurrence and an icon command, both fixed at construction in
 * readonly fields.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	public class CharacterOccurenceChangedEventArgs: EventArgs
	{
		public readonly int Occurence;
		public readonly IconCommand IconCommand;
		
		public CharacterOccurenceChangedEventArgs(int occurence, IconCommand command)
		{
			Occurence= occurence;
			this.IconCommand= command;
		}
	}
}
