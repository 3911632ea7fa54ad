/*
 * Tests single game rules: grade letters and colours, how a right answer's bonus is scaled, which
 * keys the answer box takes, and how long a Thing takes to fly to its target.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Xunit;

namespace JalraVan
{
	public class RuleTests
	{
		[Theory]
		[InlineData(19, "A+", "Green")]
		[InlineData(18, "A", "Green")]
		[InlineData(17, "B+", "YellowGreen")]
		[InlineData(16, "B", "YellowGreen")]
		[InlineData(15, "C+", "Yellow")]
		[InlineData(14, "C", "Yellow")]
		[InlineData(13, "D+", "Orange")]
		[InlineData(12, "D", "Orange")]
		[InlineData(11, "F", "Red")]
		public void GradesFollowThePercentageRight(int right, string grade, string color)
		{
			// In a 20-problem set each right answer is worth 5%, so 19 right is 95% (A+) and 11
			// right is 55% (F). Problems are marked right directly, and then the private
			// DisplayGrade draws the screen.
			using (JalraVan form = PlayTests.PlayWith(20, true))
			{
				ProblemSet set = Game.Get<ProblemSet>(form, "m_problemSet");
				for (int i = 0; i < right; i++)
					set.GetProblem(i).Correct = true;
				Game.Call(form, "DisplayGrade");
				// Drawn matches letters by colour, so this checks the grade letter and its colour
				// together.
				Assert.Equal("Grade=" + grade, Game.Drawn(form, Color.FromName(color)));
			}
		}

		[Theory]
		[InlineData(4500, 0, 40)]
		[InlineData(1050, 1, 0)]
		public void ARightAnswersBonusIsScaledByThousandsAndTheSetsSize(int bonus, int ticks, int scaled)
		{
			using (JalraVan form = PlayTests.PlayWith(10, true))
			{
				Game.Until(form, JalraVan.GameState.AwaitingAnswer);
				Game.Set(form, "m_bonus", bonus);
				// Each waiting tick drains 100 from the bonus.
				for (int i = 0; i < ticks; i++)
					form.UpdateGame();
				Game.Answer(form, Game.Current(form).Answer.ToString());
				Assert.Equal(scaled, Game.Current(form).Bonus);
			}
		}

		[Theory]
		[InlineData(Keys.D0, false)]
		[InlineData(Keys.Back, false)]
		[InlineData(Keys.A, true)]
		[InlineData(Keys.Space, true)]
		public void TheAnswerBoxTakesOnlyDigitsAndBackspace(Keys key, bool suppressed)
		{
			// The form is neither shown nor initialized, because the key handler only looks at the
			// event args.
			using (JalraVan form = new JalraVan())
			{
				KeyEventArgs e = new KeyEventArgs(key);
				Game.Call(form, "m_answerInputBox_KeyDown", form, e);
				Assert.Equal(suppressed, e.SuppressKeyPress);
			}
		}

		[Fact]
		public void AThingArrivesJustAfterOneSecondAndGlidesOnFromWhereItIs()
		{
			// The shared random source and tick length are set by hand here, as Game.FirstStart
			// and Game.Until would do for a form.
			Program.m_random = new Random(1);
			Program.m_tickDelta = 250;
			Vector3 target = new Vector3(2, 4, -6);
			Thing thing = new Thing(null, null, Color.White, new Vector3(0, 0, 0), target);
			int updates = 0;
			while (!thing.Arrived)
			{
				thing.Update();
				updates++;
			}
			// At 250 ms a tick, four updates reach exactly one second and the thing has not
			// arrived yet. The fifth, at 1250 ms, is the one that lands it on the target.
			Assert.Equal(5, updates);
			Assert.Equal(target, thing.GetPos());

			Vector3 next = new Vector3(-1, 0, 3);
			thing.SetDestPos(next);
			thing.ResetTimer();
			thing.Update();
			// After the reset, the first update still leaves the thing at its old target and not
			// arrived, so the new glide starts from where it stands.
			Assert.Equal(target, thing.GetPos());
			Assert.False(thing.Arrived);
			while (!thing.Arrived)
				thing.Update();
			Assert.Equal(next, thing.GetPos());
		}
	}
}
