using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("CanvasFirstMainWindowLast", "GraphicalIDE.Tests")]

// The program's statics (settings, theme, fonts, the open main window) are shared by all tests of one run:
// the plain canvas tests run first, the main window's (which stays open once started, as in the program) last.
public class CanvasFirstMainWindowLast : ITestCollectionOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
	{
		// Ranks 0, 1 and 2: collections named neither way go between the two. OrderBy is stable,
		// so ties keep their given order.
		return collections.OrderBy(c => c.DisplayName.Contains("CanvasTests") ? 0 : c.DisplayName.Contains("MainWindowTests") ? 2 : 1);
	}
}
