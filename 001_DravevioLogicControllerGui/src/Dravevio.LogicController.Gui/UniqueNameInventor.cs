/*
 * Produces a name that is absent from a list of existing names and no longer than a limit, by
 * appending " ( n )" with n one above the highest such suffix already in use. If the suffixed name
 * is too long, the base name loses its last character and any trailing spaces, and the search
 * repeats recursively. Both public overloads copy the existing names into a list before the
 * recursion starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui
{
	public static class UniqueNameInventor
	{
		public static string Invent(string name, uint maxNameLength, IEnumerable<string> existingNames)
		{
			return InternalInvent(name, maxNameLength, existingNames.Where(n => n != null).ToList(), 0);
		}

		public static string Invent(string name, uint maxNameLength, IEnumerable<IObject> elements)
		{
			return InternalInvent(name, maxNameLength, elements.Select(element => element.Name).ToList(), 0);
		}

		private static string InternalInvent(string name, uint maxNameLength, List<string> existingNames, uint recursionCount)
		{
			// Example: "Gate" with "Gate" and "Gate ( 2 )" taken and a limit of 20 yields "Gate (
			// 3 )". With a limit of 8 that is too long, so "Gat" is tried next and returned.
			if (!existingNames.Contains(name) && name.Length <= maxNameLength) return name;
			if (recursionCount > 1000) throw new ArgumentException(string.Format("'{0}' cannot  be made unique", name), "name");
			var highestTrailingNumberInBrackets = FindHighestTrailingNumberInBrackets(name, existingNames);
			highestTrailingNumberInBrackets++;
			var uniqueName = String.Format("{0} ( {1} )", name, highestTrailingNumberInBrackets);
			if (uniqueName.Length <= maxNameLength) return uniqueName;
			// too long, we shorten it
			var shortenedName = name.Substring(0, name.Length - 1).TrimEnd(' ');
			return InternalInvent(shortenedName, maxNameLength, existingNames, recursionCount + 1);
		}

		private static ulong FindHighestTrailingNumberInBrackets(string name, IEnumerable<string> existingNames)
		{
			var regex = new Regex(string.Format(@"{0}\s\(\s(?<number>\d+)\s\)$", Regex.Escape(name)),
				RegexOptions.Compiled | RegexOptions.Singleline);
			var matches = existingNames.Where(exName => regex.IsMatch(exName)).ToList();
			if (!matches.Any()) return 0;
			return matches.Max(existingName =>
				Convert.ToUInt64(regex.Match(existingName)
					.Groups["number"].Value));
		}
	}
}
