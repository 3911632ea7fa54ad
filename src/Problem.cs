/*
 * Holds one generated problem. ProblemSet fills its terms, type and answer while validating.
 * Correct and Bonus are set elsewhere and are read by ProblemSet.Grade when totalling the score.
 */
using System;

namespace JalraVan
{
	class Problem
	{
		public Problem()
		{
		}

		public int Term1{get{return m_term1;} set{m_term1 = value;}}
		public int Term2{get{return m_term2;} set{m_term2 = value;}}
		public int Answer{get{return m_answer;} set{m_answer = value;}}
		public bool Correct{get{return m_correct;} set{m_correct = value;}}
		public ProblemType Type{get{return m_problemType;} set{m_problemType= value;}}
		public int Bonus { get { return m_bonus; } set { m_bonus = value; } }

		private int m_term1;
		private int m_term2;
		private int m_answer;
		private bool m_correct;
		private ProblemType m_problemType;
		private int m_bonus;
		
	}
}
