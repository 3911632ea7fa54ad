/*
 * Tests ProblemSet.Make on its own, with no form. It deals 100 subtraction and division problems
 * with terms from 0 to 6 and answers from 1 to 5. Each problem must stay in range and add up
 * arithmetically, and the top term must turn up at least once.
 */
using Xunit;

namespace JalraVan
{
	public class ProblemSetTests
	{
		[Fact]
		public void MakeKeepsEveryProblemWithinItsParameters()
		{
			ProblemSetParameters parms = new ProblemSetParameters();
			parms.MinTerm = 0;
			parms.MaxTerm = 6;
			parms.MinAnswer = 1;
			parms.MaxAnswer = 5;
			parms.TypeFlags = ProblemTypeFlags.SubtractionFlag | ProblemTypeFlags.DivisionFlag;
			parms.NumProblems = 100;
			ProblemSet set = new ProblemSet();
			set.Make(parms);

			Assert.Equal(100, set.NumProblems);
			bool dealtMaxTerm = false;
			for (int i = 0; i < set.NumProblems; i++)
			{
				Problem problem = set.GetProblem(i);
				Assert.InRange(problem.Term1, 0, 6);
				Assert.InRange(problem.Term2, 0, 6);
				Assert.InRange(problem.Answer, 1, 5);
				if (problem.Type == ProblemType.Division)
					Assert.Equal(problem.Term1, problem.Answer * problem.Term2);
				else
					Assert.Equal(ProblemType.Subtraction, problem.Type);
				if (problem.Type == ProblemType.Subtraction)
					Assert.Equal(problem.Term1 - problem.Term2, problem.Answer);
				// Over 100 problems, a term of 6 has to appear, which shows that MaxTerm is an
				// inclusive bound.
				dealtMaxTerm |= problem.Term1 == 6 || problem.Term2 == 6;
			}
			Assert.True(dealtMaxTerm);
		}
	}
}
