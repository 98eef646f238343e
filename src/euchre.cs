/*
 * Defines a game class that keeps no state: the constructor ignores its arguments, the draw,
 * animation, alert and main-loop calls do nothing, and the query methods return fixed values.
 */
using System;
using tools.common;
using solitaire.engine;

namespace solitaire.games
{
	class euchre
	{
		public euchre(appStrings strings, cards cardsEngine)
		{
		}

		public void dispose()
		{
		}

		public void unload()
		{
		}

		public void euchre2DDraw(render renderEngine, int top, int left, int bottom, int right, Boolean inSplash)
		{
		}

		/// <summary>
		/// Returns false whatever the coordinates and action are.
		/// </summary>
		public Boolean euchre2DClick(int x, int y, int action)
		{
			return false;
		}

		/// <summary>
		/// Always returns 0.
		/// </summary>
		public byte euchreGetTrump()
		{
			return 0;
		}

		public Boolean euchreGetCaller()
		{
			return false;
		}

		public void euchreAnimEndProc(byte[] cardArray)
		{
		}

		public void euchreAlertProc(Boolean resultIsYes)
		{
		}

		public void euchreMain(gameProc command, int theTime)
		{
		}
	}
}
