/*
 * Copies all traces of the running application into a new list, or returns an empty list when no
 * application is set.
 */
using Calvitro.Gamma;
using System.Collections.Generic;

namespace Checker_Plugin
{
	public static class TracesHolen
	{
		public static List<Trace> Do()
		{
			List<Trace> templist = new List<Trace>();

			if (Main.Application == null)
				return new List<Trace>();

			foreach (Trace trace in Main.Application.GetAllTraces())
			{
				templist.Add(trace);
			}

			return templist;
		}
	}
}
