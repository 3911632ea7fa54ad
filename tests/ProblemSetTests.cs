using Xunit;

namespace JalraVan
{
	public class ProblemSetTests
	{
		[Fact]
		public void TermsReachTheMaximum()
		{
			ProblemSetParameters parms = new ProblemSetParameters();
			parms.MinTerm = 1;
			parms.MaxTerm = 2;
			parms.TypeFlags = ProblemTypeFlags.AdditionFlag;
			parms.NumProblems = 50;
			ProblemSet set = new ProblemSet();
			set.Make(parms);

			bool dealtTwo = false;
			for (int i = 0; i < set.NumProblems; i++)
				dealtTwo |= set.GetProblem(i).Term1 == 2 || set.GetProblem(i).Term2 == 2;
			Assert.True(dealtTwo);
		}
	}
}
