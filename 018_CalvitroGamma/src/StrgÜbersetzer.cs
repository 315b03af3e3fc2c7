/*
 * Turns a key event into a display string of the form "STRG + <letter>" for the shortcut being
 * pressed. The Ctrl state is read from the global Keyboard, not from the event, and only the
 * letter keys A to Z produce text.
 */
using System;
using System.Windows.Input;

namespace Calvitro.Gamma
{
	/// <summary>
	/// Übersetzt das Keyboard Event und die Strg-Taste
	/// zur Anzeige der Tastenkombination in einen wertbasierten String.
	/// </summary>
	static class StrgÜbersetzer
	{
		/// <summary>
		/// Returns an empty string when neither Ctrl key is down or the key is not a letter. For
		/// example, Ctrl with S gives "STRG + S", and Ctrl with F5 gives "".
		/// </summary>
		public static string Do(KeyEventArgs e)
		{
			var keys = "";

			// Either the left or the right Ctrl key counts.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				if (e.Key == Key.A)
				{
					keys = "STRG + A";
				}
				if (e.Key == Key.B)
				{
					keys = "STRG + B";
				}
				if (e.Key == Key.C)
				{
					keys = "STRG + C";
				}
				if (e.Key == Key.D)
				{
					keys = "STRG + D";
				}
				if (e.Key == Key.E)
				{
					keys = "STRG + E";
				}
				if (e.Key == Key.F)
				{
					keys = "STRG + F";
				}
				if (e.Key == Key.G)
				{
					keys = "STRG + G";
				}
				if (e.Key == Key.H)
				{
					keys = "STRG + H";
				}
				if (e.Key == Key.I)
				{
					keys = "STRG + I";
				}
				if (e.Key == Key.J)
				{
					keys = "STRG + J";
				}
				if (e.Key == Key.K)
				{
					keys = "STRG + K";
				}
				if (e.Key == Key.L)
				{
					keys = "STRG + L";
				}
				if (e.Key == Key.M)
				{
					keys = "STRG + M";
				}
				if (e.Key == Key.N)
				{
					keys = "STRG + N";
				}
				if (e.Key == Key.O)
				{
					keys = "STRG + O";
				}
				if (e.Key == Key.P)
				{
					keys = "STRG + P";
				}
				if (e.Key == Key.Q)
				{
					keys = "STRG + Q";
				}
				if (e.Key == Key.R)
				{
					keys = "STRG + R";
				}
				if (e.Key == Key.S)
				{
					keys = "STRG + S";
				}
				if (e.Key == Key.T)
				{
					keys = "STRG + T";
				}
				if (e.Key == Key.U)
				{
					keys = "STRG + U";
				}
				if (e.Key == Key.V)
				{
					keys = "STRG + V";
				}
				if (e.Key == Key.W)
				{
					keys = "STRG + W";
				}
				if (e.Key == Key.X)
				{
					keys = "STRG + X";
				}
				if (e.Key == Key.Y)
				{
					keys = "STRG + Y";
				}
				if (e.Key == Key.Z)
				{
					keys = "STRG + Z";
				}
			}
			// Since e.Key holds one value, at most one of the checks above assigns keys.
			return keys;
		}
	}
}
