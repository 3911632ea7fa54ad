/*
 * Runs Program.Main once after a first start. The default high score table must be written to
 * scores.txt as ten ranked rows, and a new form must load those rows back into its list.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace JalraVan
{
	public class StartTests
	{
		[Fact]
		public void FirstStartMakesATableOfTenThatLoadsBack()
		{
			Game.FirstStart();
			// Program.Main spins until its form closes, so it is closed from inside the loop.
			Game.WhenShown<JalraVan>(started => started.Close());
			// Main is private, static and takes no arguments, so it is invoked through reflection
			// with null.
			typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

			// Saved in score order, ranked 1 to 10.
			string[] lines = File.ReadAllLines("scores.txt");
			Assert.Equal(40, lines.Length);
			int[] scores = { 300, 200, 190, 180, 170, 160, 80, 40, 20, 10 };
			for (int i = 0; i < 10; i++)
			{
				Assert.Equal((i + 1).ToString(), lines[i * 4]);
				Assert.Equal(scores[i].ToString(), lines[i * 4 + 2]);
			}

			// The form is never shown. InitializeData alone fills the score list, so it is
			// disposed by hand at the end.
			JalraVan form = new JalraVan();
			form.InitializeData();
			ListView.ListViewItemCollection rows = Game.Get<ListView>(form, "m_scoreList").Items;
			Assert.Equal(10, rows.Count);
			for (int i = 0; i < rows.Count; i++)
				Assert.Equal("Nobody", rows[i].SubItems[1].Text);
			form.Dispose();
		}
	}
}
