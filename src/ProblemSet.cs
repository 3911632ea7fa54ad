/*
 * Builds and grades a list of random arithmetic problems. Make stores the parameters, clears the
 * list and resets CurProblem. For each slot it then draws term pairs until ValidateProblem accepts
 * one, which also picks the type and sets the answer. Grade later counts the problems marked
 * Correct and totals a score from them plus each problem's Bonus.
 */
using System;
using System.Collections;

namespace JalraVan
{
	class ProblemSet
	{
		public ProblemSet()
		{
			m_params = null;
			m_score = 0;
		}
		
		
		/// <summary>
		/// The index must lie between 0 and NumProblems - 1, since the ArrayList does the lookup
		/// unchecked.
		/// </summary>
		public  Problem GetProblem(int index)
		{
			return m_problemList[index]as Problem;
		}

		/// <summary>
		/// Returning false makes Make draw a new pair. Each call picks a fresh random type from the
		/// enabled ones, so a retried pair may get a different type.
		/// </summary>
		private bool ValidateProblem(Problem problem)
		{
			if( problem.Term1 > m_params.MaxTerm || problem.Term2 > m_params.MaxTerm)
				return false;

			int flagCount = 0;

			ProblemType[] flagTypeEnum = new ProblemType[4];

			if ((m_params.TypeFlags & ProblemTypeFlags.AdditionFlag) != 0)
				flagTypeEnum[flagCount++] = ProblemType.Addition;
			if ((m_params.TypeFlags & ProblemTypeFlags.SubtractionFlag) != 0)
				flagTypeEnum[flagCount++] = ProblemType.Subtraction;
			if ((m_params.TypeFlags & ProblemTypeFlags.MultiplicationFlag) != 0)
				flagTypeEnum[flagCount++] = ProblemType.Multiplication;
			if ((m_params.TypeFlags & ProblemTypeFlags.DivisionFlag) != 0)
				flagTypeEnum[flagCount++] = ProblemType.Division;

			// Next(flagCount) returns a value from 0 to flagCount - 1, so only filled slots are
			// chosen. For example, with addition and subtraction enabled the pick is between slots
			// 0 and 1.
			ProblemType flagType = flagTypeEnum[m_random.Next(flagCount)];

			problem.Type = flagType;

			switch (flagType)
			{
				case ProblemType.Addition:
					if(problem.Term1 + problem.Term2 > m_params.MaxAnswer)
						return false;
					if(problem.Term1 + problem.Term2 < m_params.MinAnswer)
						return false;
					problem.Answer = problem.Term1 + problem.Term2;
					break;
				case ProblemType.Subtraction:
					if(problem.Term1 - problem.Term2 > m_params.MaxAnswer)
						return false;
					// With a MinAnswer of 0 this rejects negative results; 3 - 5 = -2 is redrawn.
					if(problem.Term1 - problem.Term2 < m_params.MinAnswer)
						return false;
					problem.Answer = problem.Term1 - problem.Term2;
					break;
				case ProblemType.Multiplication:
					if(problem.Term1 * problem.Term2 > m_params.MaxAnswer)
						return false;
					if(problem.Term1 * problem.Term2 < m_params.MinAnswer)
						return false;
					problem.Answer = problem.Term1 * problem.Term2;
					break;
				case ProblemType.Division:
					if(problem.Term2 == 0)
						return false;
					// Integer and float division agree only when the quotient is exact. 8/2 passes
					// with 4, but 7/2 gives 3 against 3.5 and is rejected.
					if(problem.Term1/problem.Term2 != ((float)problem.Term1/problem.Term2))
						return false;
					if(problem.Term1/problem.Term2 > m_params.MaxAnswer)
						return false;
					if(problem.Term1/problem.Term2 < m_params.MinAnswer)
						return false;
					problem.Answer = problem.Term1/problem.Term2;
					break;
			}
			return true;
		}

		public void Make(ProblemSetParameters parms)
		{
			m_params = parms;
			m_problemList.Clear();
			m_curProblem = 0;
			
			// Each slot retries until a pair passes, so the parameters must allow at least one
			// valid pair for Make to finish.
			for(int i = 0; i < m_params.NumProblems; ++i)
			{
				Problem newProblem = new Problem();
				do
				{
					// Random.Next excludes its upper bound, so MaxTerm + 1 lets terms range from
					// MinTerm to MaxTerm.
					newProblem.Term1 = m_random.Next(m_params.MinTerm, m_params.MaxTerm + 1);
					newProblem.Term2 = m_random.Next(m_params.MinTerm, m_params.MaxTerm + 1);
				}
				while(!ValidateProblem(newProblem));
				m_problemList.Add(newProblem);
			}
		}


		public float Grade()
		{
			float result = 0;
			int numCorrect = 0;
			// The score is rebuilt from zero, so calling Grade again does not add to an earlier
			// total.
			m_score = 0;



			// Integer division splits 300 points across the problems. With 20 problems each
			// correct one is worth 15; with 7 it is worth 42, for a maximum of 294 before bonuses.
			foreach (Problem prob in m_problemList)
			{
				if (prob.Correct)
				{
					numCorrect++;
					//we'll do score out of 300 points
					m_score += 300 / NumProblems;
				}
				// The bonus is added for every problem, whether it was answered correctly or not.
				m_score += prob.Bonus;
			}
			
			// This gives the percentage correct, so 15 of 20 returns 75. With an empty list, 0f/0
			// yields NaN.
			result = (float)numCorrect / m_problemList.Count;
			result *= 100;
			return result;
		}

		private ProblemSetParameters m_params;
		private int m_curProblem;
		private int m_score;
		private ArrayList m_problemList = new ArrayList();
		/// <summary>
		/// Seeded from the tick count, so separate runs draw different problems.
		/// </summary>
		private Random m_random = new Random(System.Environment.TickCount);

		public int CurProblem{ get { return m_curProblem; } set { m_curProblem = value; } }
		public int NumProblems { get { return m_problemList.Count; } }
		public int Score { get { return m_score; } }

	}
}
