/*
 * Holds the settings dialog for a problem set. When the form loads, saved values from the shared
 * application registry key are placed in its controls. If nothing has been saved yet, built-in
 * values are used and written back. Accept copies the controls into a ProblemSetParameters object,
 * closes with OK and saves the values. Cancel closes without copying or saving. Initialize
 * separately creates a Direct3D device bound to this form.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.DirectX.Direct3D;

namespace JalraVan
{
	public partial class Config : Form
	{
		
		public Config()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Creates a windowed Direct3D device that uses software rasterization, with a discard swap
		/// effect, and stores it in m_device.
		/// </summary>
		public void Initialize()
		{
			PresentParameters pp = new PresentParameters();

			pp.Windowed = true;

			pp.SwapEffect = SwapEffect.Discard;

			m_device = new Microsoft.DirectX.Direct3D.Device(
				0, DeviceType.Software, this, 
				CreateFlags.MultiThreaded, pp);

		}
		


		/// <summary>
		/// Stores each control under a fixed value name. The problem-type list is read by index 0
		/// to 3 as addition, subtraction, multiplication and division, the same order LoadDefaults
		/// and CopyToParams use.
		/// </summary>
		private void SaveDefaults()
		{
			RegistryKey key = Application.CommonAppDataRegistry;
			
			key.SetValue("NumProblems", m_numProblems.Value);			
			key.SetValue("MaxAnswers", m_maxAnswers.Value);
			key.SetValue("MinAnswers", m_minAnswers.Value);			
			key.SetValue("Addition", m_problemTypes.GetItemChecked(0));
			key.SetValue("Subtraction", m_problemTypes.GetItemChecked(1));
			key.SetValue("Multiplication", m_problemTypes.GetItemChecked(2));
			key.SetValue("Division", m_problemTypes.GetItemChecked(3));
			key.SetValue("MinTerms", m_minTerms.Value);
			key.SetValue("MaxTerms", m_maxTerms.Value);
			key.SetValue("TimeLimit", m_timeLimit.Value);
			key.SetValue("AllowExit", m_allowProblemSetExit.Checked);
			key.Close();
		}
		public void LoadDefaults()
		{
			RegistryKey key = Application.CommonAppDataRegistry;
			// A key with no values is treated as a first run. The defaults are applied and saved
			// at once, so later loads take the parsing branch.
			if(key.ValueCount == 0)
			{
				m_numProblems.Value = 20;
				m_maxAnswers.Value = 20;
				m_minAnswers.Value = 0;
				// Only addition and subtraction are checked here; items 2 and 3 keep whatever
				// state the list already has.
				m_problemTypes.SetItemChecked(0,true);
				m_problemTypes.SetItemChecked(1,true);
				m_minTerms.Value = 1;
				m_maxTerms.Value = 18;
				m_timeLimit.Value = 6;
				m_allowProblemSetExit.Checked = true;
				SaveDefaults();
			}
			else
			{
				// Each value is turned back into text and parsed, so decimals and booleans written
				// by SaveDefaults round-trip.
				m_numProblems.Value = decimal.Parse(key.GetValue("NumProblems").ToString());
				m_maxAnswers.Value = decimal.Parse(key.GetValue("MaxAnswers").ToString());
				m_minAnswers.Value = decimal.Parse(key.GetValue("MinAnswers").ToString());
				m_problemTypes.SetItemChecked(0, bool.Parse(key.GetValue("Addition").ToString()));
				m_problemTypes.SetItemChecked(1, bool.Parse(key.GetValue("Subtraction").ToString()));
				m_problemTypes.SetItemChecked(2, bool.Parse(key.GetValue("Multiplication").ToString()));
				m_problemTypes.SetItemChecked(3, bool.Parse(key.GetValue("Division").ToString()));
				m_minTerms.Value = decimal.Parse(key.GetValue("MinTerms").ToString());
				m_maxTerms.Value = decimal.Parse(key.GetValue("MaxTerms").ToString());
				m_timeLimit.Value = decimal.Parse(key.GetValue("TimeLimit").ToString());
				m_allowProblemSetExit.Checked = bool.Parse(key.GetValue("AllowExit").ToString());
			}
			key.Close();
			
		}

        /// <summary>
        /// Starts with ProblemSetParameters' own defaults and is also exposed through Params.
        /// CopyToParams overwrites everything except TimeLimit.
        /// </summary>
        public ProblemSetParameters m_params = new ProblemSetParameters();

		private void Config_Load(object sender, EventArgs e)
		{
			LoadDefaults();
		}

		
		
		public void CopyToParams(){
			m_params.NumProblems = (int)m_numProblems.Value;
			m_params.MaxAnswer = (int)m_maxAnswers.Value;
			m_params.MinAnswer = (int)m_minAnswers.Value;
			m_params.MaxTerm = (int)m_maxTerms.Value;
			m_params.MinTerm = (int)m_minTerms.Value;
			// The time limit is scaled by 1000 and reduced by one, so a limit of 6 gives a
			// MaxBonus of 5999.
			m_params.MaxBonus = (int)(float.Parse(m_timeLimit.Value.ToString()) * 1000f) - 1;
			m_params.AllowExit = m_allowProblemSetExit.Checked;
			// TypeFlags is cleared before the checked types are OR-ed in, so a type unchecked
			// since the last call does not stay set.
			m_params.TypeFlags = 0;
			if(m_problemTypes.GetItemChecked(0))
				m_params.TypeFlags |= ProblemTypeFlags.AdditionFlag;
			if(m_problemTypes.GetItemChecked(1))
				m_params.TypeFlags |= ProblemTypeFlags.SubtractionFlag;
			if(m_problemTypes.GetItemChecked(2))
				m_params.TypeFlags |= ProblemTypeFlags.MultiplicationFlag;
			if(m_problemTypes.GetItemChecked(3))
				m_params.TypeFlags |= ProblemTypeFlags.DivisionFlag;
		}

		private void m_acceptButton_Click(object sender, EventArgs e)
		{
			CopyToParams();
			// Params is filled before the dialog reports OK, and the control values are saved only
			// after Close returns.
			DialogResult = DialogResult.OK;
			Close();
			SaveDefaults();
		}

		private void m_cancelButton_Click(object sender, EventArgs e)
		{
			// Cancel neither copies nor saves, but any AllowExit change was already pushed into
			// m_params by the checkbox handler.
			DialogResult = DialogResult.Cancel;
			Close();
		}
		
		public ProblemSetParameters Params{get{return m_params;}}

		/// <summary>
		/// Keeps AllowExit in m_params in step with the checkbox as soon as it changes, even before
		/// Accept is pressed.
		/// </summary>
		private void m_allowProblemSetExit_CheckedChanged(object sender, EventArgs e)
		{
			m_params.AllowExit = m_allowProblemSetExit.Checked;
		}
	}
}
