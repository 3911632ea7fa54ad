/*
 * Carries the settings that ProblemSet.Make uses to generate problems. These are the term range,
 * the allowed answer range, the enabled problem types, the problem count, the maximum bonus and
 * whether exiting a set is allowed. The constructor applies a fixed set of defaults, which
 * Config.CopyToParams overwrites.
 */
namespace JalraVan
{
	public class ProblemSetParameters
	{
		public ProblemSetParameters()
		{
			SetDefaults();
		}

		
		/// <summary>
		/// These defaults differ from Config's first-run values, which use 20 problems and a
		/// MinAnswer of 0. Any object never passed through CopyToParams keeps the values set here.
		/// </summary>
		public void SetDefaults()
		{
			MinTerm = 1;
			MaxTerm = 18;
			MinAnswer = 1;
			MaxAnswer = 20;
			// Sets both flag bits so that ProblemSet.ValidateProblem chooses randomly between
			// addition and subtraction.
			TypeFlags = ProblemTypeFlags.AdditionFlag | ProblemTypeFlags.SubtractionFlag;
			NumProblems = 10;
			MaxBonus = 6000;
			AllowExit = true;
		}

		public int NumProblems{		get{return m_numProblems;}set{m_numProblems=value;}}
		public int MinTerm{			get{return m_minTerm;}		set{m_minTerm=value;}}
		public int MaxTerm{			get{return m_maxTerm;}		set{m_maxTerm = value;}}
		public int MinAnswer{		get{return m_minAnswer;}	set{m_minAnswer = value;}}
		public int MaxAnswer{		get { return m_maxAnswer; }	set{m_maxAnswer = value;}}
		public int TimeLimit{		get{return m_timeLimit;}	set{m_timeLimit = value;}}
		public ProblemTypeFlags TypeFlags { get { return m_problemTypeFlags; } set { m_problemTypeFlags = value; } }
		public int MaxBonus { get { return m_maxBonus; } set { m_maxBonus = value; } }
		public bool AllowExit { get { return m_allowExit; } set { m_allowExit = value; } }

		private int m_numProblems;
		private int m_timeLimit;

		private ProblemTypeFlags m_problemTypeFlags;

		private int m_minTerm;
		private int m_maxTerm;
		private int m_minAnswer;
		private int m_maxAnswer;
		private int m_maxBonus;
		private bool m_allowExit = true;
	}
}
