/*
 * Keeps the box's text as letters and digits in groups of five joined by dashes. Typed edits are
 * reformatted in OnTextChanged, which keeps the selection in place. Unicode text pastes are caught
 * by OnPaste, trimmed, spliced into the current text and then formatted. Both paths assign Text
 * themselves, so they raise the _isModifyingText flag around that assignment so that the resulting
 * OnTextChanged call is ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXDEFEN.Licenses.UI.Controls
{
	class CodeTextBox : TextBox
	{
		/// <summary>
		/// True only while this class assigns Text itself, so the nested OnTextChanged returns at
		/// once instead of formatting again.
		/// </summary>
		private bool _isModifyingText;

		public CodeTextBox()
		{
			Loaded += CodeTextBox_Loaded;
		}

		private void CodeTextBox_Loaded( object sender, RoutedEventArgs e )
		{
			DataObject.AddPastingHandler( this, new DataObjectPastingEventHandler( OnPaste ) );
		}

		private void OnPaste( object sender, DataObjectPastingEventArgs e )
		{
			// A paste with no Unicode text is not handled here and keeps the normal paste
			// behaviour.
			if( !e.SourceDataObject.GetDataPresent( DataFormats.UnicodeText, true ) )
				return;

			// Stops the default insert, so the raw clipboard text never reaches the box before it
			// is formatted.
			e.CancelCommand();

			string pasteText = ((string)e.SourceDataObject.GetData( DataFormats.UnicodeText )).Trim();
			int caretIndex = CaretIndex;

			if( SelectionLength != 0 )
			{
				pasteText = Text.Substring( 0, SelectionStart ) + pasteText + Text.Substring( SelectionStart + SelectionLength );
			}
			else
			{
				// With no selection the caret moves past the inserted text. With a selection the
				// caret index read above is kept.
				caretIndex += pasteText.Length;
				pasteText = Text.Substring( 0, CaretIndex ) + pasteText + Text.Substring( CaretIndex );
			}

			_isModifyingText = true;
			// TryFormatText returns null when the spliced text is already formatted, so the text
			// is then used as it is.
			Text = TryFormatText( pasteText ) ?? pasteText;
			_isModifyingText = false;
			CaretIndex = caretIndex;
		}

		protected override void OnTextChanged( TextChangedEventArgs e )
		{
			base.OnTextChanged( e );

			// Skips changes made by this class's own assignments to Text.
			if( _isModifyingText )
				return;

			string newText = TryFormatText( Text );
			if( newText != null )
			{
				// Change the text, but preseve the selection/cursor position.
				int selectionStart = SelectionStart;
				int selectionLength = SelectionLength;
				string oldText = Text;

				_isModifyingText = true;
				Text = newText;

				// A selection or caret that reached the end of the old text is moved to the end of
				// the new one. For example, typing a sixth character at the end turns "abcdef"
				// into "abcde-f", and the caret goes from 6 to 7.
				if( selectionStart + selectionLength == oldText.Length )
				{
					selectionLength = newText.Length - selectionStart;
				}

				if( selectionStart == oldText.Length )
				{
					selectionStart = newText.Length;
				}

				// These clamps keep the start within 0 to the new length and the length within
				// what remains after the start, because reformatting can shorten the text.
				selectionStart = Math.Min( selectionStart, newText.Length );
				selectionStart = Math.Max( selectionStart, 0 );

				selectionLength = Math.Min( selectionLength, newText.Length - selectionStart );
				selectionLength = Math.Max( selectionLength, 0 );

				SelectionStart = selectionStart;
				SelectionLength = selectionLength;
				_isModifyingText = false;
			}
		}

		/// <summary>
		/// Drops every character that is not a letter or digit, then puts a dash before the 6th,
		/// 11th and later kept characters. For example, "ab cde fgh1" becomes "abcde-fgh1". It
		/// returns null when the result equals the input.
		/// </summary>
		private string TryFormatText( string originalText )
		{
			int count = 0;
			var out_string = new System.Text.StringBuilder( originalText.Length );
			foreach( char c in originalText )
			{
				if( char.IsLetterOrDigit( c ) )
				{
					if( count > 0 )
					{
						if( count % 5 == 0 )
						{
							out_string.Append( '-' );
						}
					}
					out_string.Append( c );
					count++;
				}
			}

			string formattedString = out_string.ToString();
			if( formattedString != originalText )
			{
				return formattedString;
			}
			return null;
		}
	}
}
