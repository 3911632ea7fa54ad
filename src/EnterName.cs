using System;
using System.Windows.Forms;

namespace JalraVan
{
	/// <summary>
	/// Asks for the player's name when a set's score makes the high score table.
	/// </summary>
	public partial class EnterName : Form
	{
		public EnterName(int score)
		{
			InitializeComponent();
			m_scoreLabel.Text = "New high score: " + score.ToString();
		}

		private void m_okButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		public string PlayerName{get{return m_nameBox.Text;}}
	}
}
