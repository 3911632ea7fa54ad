/*
 * Tests the setup flow. A first start writes the default parameters to the registry. Accepting the
 * Config dialog gives the game new parameters and saves them, and cancelling leaves both the game
 * and the registry as they were.
 */
using System.Windows.Forms;
using Xunit;

namespace JalraVan
{
	public class SetupTests
	{
		[Fact]
		public void FirstRunSavesTheDefaultsAndAcceptHandsOverAndSavesTheDialogsValues()
		{
			using (JalraVan form = Game.NewForm())
			{
				ProblemSetParameters parms = Game.Get<ProblemSetParameters>(form, "m_params");
				Assert.Equal(20, parms.NumProblems);
				Assert.Equal(0, parms.MinAnswer);
				Assert.Equal(5999, parms.MaxBonus);
				Assert.Equal(ProblemTypeFlags.AdditionFlag | ProblemTypeFlags.SubtractionFlag, parms.TypeFlags);
				// The registry holds values as strings, so the count is stored as "20".
				Assert.Equal("20", Application.CommonAppDataRegistry.GetValue("NumProblems"));

				Game.WhenShown<Config>(config =>
				{
					// A time limit of 2.5 seconds is expected to give a MaxBonus of 2499, one less
					// than 2500 ms.
					Game.Get<NumericUpDown>(config, "m_timeLimit").Value = 2.5m;
					// The player types a fraction into a whole-number box.
					Game.Get<NumericUpDown>(config, "m_numProblems").Value = 12.5m;
					CheckedListBox types = Game.Get<CheckedListBox>(config, "m_problemTypes");
					// Unchecking item 0 and checking item 3 turns addition off and division on,
					// which the test expects as subtraction plus division.
					types.SetItemChecked(0, false);
					types.SetItemChecked(3, true);
					Game.Click(config, "m_acceptButton");
				});
				Game.Click(form, "m_setupButton");

				parms = Game.Get<ProblemSetParameters>(form, "m_params");
				Assert.Equal(2499, parms.MaxBonus);
				Assert.Equal(ProblemTypeFlags.SubtractionFlag | ProblemTypeFlags.DivisionFlag, parms.TypeFlags);
				Assert.Equal("2.5", Application.CommonAppDataRegistry.GetValue("TimeLimit"));
				Assert.Equal("True", Application.CommonAppDataRegistry.GetValue("Division"));

				// The next start loads the saved values.
				using (JalraVan next = new JalraVan())
					Assert.Equal(12, Game.Get<ProblemSetParameters>(next, "m_params").NumProblems);
			}
		}

		[Fact]
		public void CancelLeavesTheGamesParameters()
		{
			using (JalraVan form = Game.NewForm())
			{
				ProblemSetParameters before = Game.Get<ProblemSetParameters>(form, "m_params");
				Game.WhenShown<Config>(config =>
				{
					Game.Get<NumericUpDown>(config, "m_numProblems").Value = 5;
					Game.Get<CheckBox>(config, "m_allowProblemSetExit").Checked = false;
					Game.Click(config, "m_cancelButton");
				});
				Game.Click(form, "m_setupButton");

				ProblemSetParameters after = Game.Get<ProblemSetParameters>(form, "m_params");
				// Cancel keeps the same parameters object, so the dialog's edits to the count and
				// the exit box never reach the game or the registry.
				Assert.Same(before, after);
				Assert.Equal(20, after.NumProblems);
				Assert.True(after.AllowExit);
				Assert.Equal("20", Application.CommonAppDataRegistry.GetValue("NumProblems"));
			}
		}
	}
}
