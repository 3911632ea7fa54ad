/*
 * Plays whole problem sets on the main form. PlayWith starts the game fresh through Game.NewForm,
 * edits the form's own parameters object and presses Play. The game is then driven by ticks, typed
 * answers and button clicks through the Game helpers, and results are read back from private
 * fields, scores.txt and the coloured letters in the air. Game.FirstStart changes the current
 * directory and clears registry values, so these tests depend on the assembly's disabled test
 * parallelization.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace JalraVan
{
	public class PlayTests
	{
		/// <summary>
		/// The parameters are changed in place before Play is clicked, so the set dealt on the
		/// click uses them. The returned form belongs to the caller, and every test here disposes
		/// it with using.
		/// </summary>
		internal static JalraVan PlayWith(int numProblems, bool allowExit, params string[] scores)
		{
			JalraVan form = Game.NewForm(scores);
			ProblemSetParameters parms = Game.Get<ProblemSetParameters>(form, "m_params");
			parms.NumProblems = numProblems;
			parms.AllowExit = allowExit;
			Game.Click(form, "m_playButton");
			return form;
		}

		[Fact]
		public void ASetTakesARightAndAWrongAnswerAndEndsOnTheGrade()
		{
			using (JalraVan form = PlayWith(2, true))
			{
				Assert.Equal(JalraVan.GameState.DisplayingProblem, form.GetGameState());
				Game.Until(form, JalraVan.GameState.AwaitingAnswer);
				// Render is called so the device holds a projection. The stub's PerspectiveFovLH
				// stores yScale / aspect in M11 and yScale in M22, so M22 / M11 gives back the
				// aspect that was passed in, expected to be 640 / 480 ≈ 1.333 to three places.
				form.Render();
				Transforms transforms = Game.Get<Device>(form, "m_device").Transform;
				Assert.Equal(640f / 480f, transforms.Projection.M22 / transforms.Projection.M11, 3);
				Problem first = Game.Current(form);
				// A right answer is scored at once, without a tick, so the state is AnswerCorrect
				// straight away.
				Game.Answer(form, first.Answer.ToString());
				Assert.Equal(JalraVan.GameState.AnswerCorrect, form.GetGameState());
				// Enter during the animation is not scored again.
				Game.Answer(form, "");
				Assert.Equal(JalraVan.GameState.AnswerCorrect, form.GetGameState());

				Game.Until(form, JalraVan.GameState.AwaitingAnswer);
				Assert.NotSame(first, Game.Current(form));
				// Adding one to the real answer always makes it wrong.
				Game.Answer(form, (Game.Current(form).Answer + 1).ToString());
				Assert.Equal(JalraVan.GameState.AnswerWrong, form.GetGameState());

				Game.Until(form, JalraVan.GameState.ProblemSetFinished);
				ProblemSet set = Game.Get<ProblemSet>(form, "m_problemSet");
				Assert.Equal(50f, set.Grade());
				// Half of 300, and the full bonus of 5999 scaled to (5999 / 1000) * 100 / 2.
				Assert.Equal(150 + 250, set.Score);
				// Drawn reads each letter back as its index in m_letters and keeps only things of
				// one colour, so the three lines of the grade screen are checked separately and
				// come back without spaces.
				Assert.Equal("ProblemSetCompletedRight=50%", Game.Drawn(form, Color.White));
				Assert.Equal("Grade=F", Game.Drawn(form, Color.Red));
				Assert.Equal("Score=400", Game.Drawn(form, Color.LightBlue));
			}
		}

		[Fact]
		public void AHighScoreReplacesTheLowestRowAndIsSaved()
		{
			using (JalraVan form = PlayWith(2, true))
			{
				// The handler is registered before the set is played, so it is already polling
				// when the name dialog appears during PlaySet and can fill in the name and press
				// OK.
				Game.WhenShown<EnterName>(dialog =>
				{
					Game.Get<TextBox>(dialog, "m_nameBox").Text = "Kiki";
					Game.Click(dialog, "m_okButton");
				});
				Game.PlaySet(form, true, true);

				ListView.ListViewItemCollection rows = Game.Get<ListView>(form, "m_scoreList").Items;
				// The default table from a first start scores 300 down to 10. Two right answers
				// out of two give 300 + 2 × 250 = 800 (the per-answer bonus is worked out in the
				// test above). That puts Kiki at rank 1 and drops the old 10, leaving 20 as the
				// last row.
				Assert.Equal(10, rows.Count);
				Assert.Equal("Kiki", rows[0].SubItems[1].Text);
				Assert.Equal("20", rows[9].SubItems[2].Text);
				string[] lines = File.ReadAllLines("scores.txt");
				Assert.Equal(new[] { "1", "Kiki", "800" }, new[] { lines[0], lines[1], lines[2] });
				Assert.Equal("20", lines[38]);
			}
		}

		[Fact]
		public void AScoreThatTiesTheLowestDoesNotGetIn()
		{
			// The ten rows score 90, 80, … 0, each as four lines: rank, name, score and a fourth
			// field.
			string[] scores = new string[40];
			for (int i = 0; i < 10; i++)
			{
				scores[i * 4] = (i + 1).ToString();
				scores[i * 4 + 1] = "Nobody";
				scores[i * 4 + 2] = (90 - i * 10).ToString();
				scores[i * 4 + 3] = "Dec 1";
			}
			using (JalraVan form = PlayWith(2, true, scores))
			{
				bool asked = false;
				Timer watch = Game.WhenShown<EnterName>(dialog => { asked = true; dialog.Close(); });
				// Two wrong answers score 0, the same as the lowest row, so the test expects no
				// name prompt.
				Game.PlaySet(form, false, false);
				// The watch never fires here, so it is disposed to stop it polling into later
				// tests.
				watch.Dispose();

				Assert.False(asked);
				// The file must come back line for line unchanged, so a tie does not cause a
				// rewrite.
				Assert.Equal(scores, File.ReadAllLines("scores.txt"));
			}
		}

		[Fact]
		public void DoMoreMathDealsANewSetWithTheSameParameters()
		{
			using (JalraVan form = PlayWith(2, true))
			{
				Game.PlaySet(form, false, false);
				ProblemSet finished = Game.Get<ProblemSet>(form, "m_problemSet");

				Game.Click(form, "m_nextProblemSetButton");
				ProblemSet next = Game.Get<ProblemSet>(form, "m_problemSet");
				// Do More Math is expected to replace the set object, start it at problem 0 and
				// hide its own button again.
				Assert.NotSame(finished, next);
				Assert.Equal(2, next.NumProblems);
				Assert.Equal(0, next.CurProblem);
				Assert.Equal(JalraVan.GameState.DisplayingProblem, form.GetGameState());
				Assert.False(Game.Get<Button>(form, "m_nextProblemSetButton").Visible);
			}
		}

		[Fact]
		public void DoneReturnsToTheMainMenuAndEndsTheSet()
		{
			using (JalraVan form = PlayWith(2, true))
			{
				Game.Until(form, JalraVan.GameState.AwaitingAnswer);
				Game.Click(form, "m_doneButton");

				Assert.Equal(JalraVan.GameState.MainMenu, form.GetGameState());
				// Done is expected to clear the set and return to the main menu buttons.
				Assert.Null(Game.Get<ProblemSet>(form, "m_problemSet"));
				Assert.True(Game.Get<Button>(form, "m_playButton").Visible);
				Assert.False(Game.Get<Button>(form, "m_doneButton").Visible);
			}
		}

		[Fact]
		public void DoneIsHiddenDuringASetWhenNotAllowed()
		{
			// With AllowExit false, Done is already hidden right after Play, before any tick.
			using (JalraVan form = PlayWith(2, false))
			{
				Assert.False(Game.Get<Button>(form, "m_doneButton").Visible);
			}
		}
	}
}
