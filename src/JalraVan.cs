/*
 * Runs a math drill game in one form: a menu with a high-score list, then a Direct3D view where
 * the digits and symbols of each arithmetic problem fly into place as Thing objects.
 * InitializeGraphics must run before the public Render and UpdateGame are called, and
 * InitializeData loads the scores from scores.txt. UpdateGame steps a state machine:
 * DisplayingProblem, then AwaitingAnswer, then AnswerCorrect or AnswerWrong, then ClearingProblem,
 * then the next problem or ProblemSetFinished. Most transitions wait until m_timer reaches zero
 * and every Thing has arrived. Keyboard events on the answer box decide correct or wrong, and
 * Play, Done and Next buttons start and end problem sets.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace JalraVan
{
	/// <summary>
	/// Main application form
	/// </summary>
	public class JalraVan : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button m_setupButton;
        private System.Windows.Forms.Button m_playButton;
        private System.Windows.Forms.PictureBox m_titlePicture;
        private System.Windows.Forms.Button m_doneButton;
        private System.Windows.Forms.TextBox m_answerInputBox;
        private System.Windows.Forms.ListView m_scoreList;
        private System.Windows.Forms.ColumnHeader m_name;
        private System.Windows.Forms.ColumnHeader m_score;
        private System.Windows.Forms.ColumnHeader m_date;
        private System.Windows.Forms.Button m_nextProblemSetButton;
        /// <summary>
        /// Stays null until InitializeGraphics creates it, and Render, UpdateGame and
        /// DisposeGraphics all use it without a check.
        /// </summary>
        private Microsoft.DirectX.Direct3D.Device m_device = null;
        private System.Windows.Forms.ColumnHeader m_num;
        private System.Windows.Forms.Button m_quitButton;

        /// <summary>
        /// Listed in the order one problem normally moves through them; UpdateGameState and the
        /// answer handlers make the transitions.
        /// </summary>
        public enum GameState {MainMenu, DisplayingProblem, AwaitingAnswer, AnswerCorrect, AnswerWrong, ClearingProblem, ProblemSetFinished};
        /// <summary>
        /// Starting in MainMenu makes Render draw nothing, so the WinForms menu controls stay
        /// visible until Play is pressed.
        /// </summary>
        private GameState m_gameState = GameState.MainMenu;

		public void SetGameState( GameState state ) { m_gameState = state; }
		public GameState GetGameState() { return m_gameState; }

        // Game display layout
        private Microsoft.DirectX.Vector3 cTerm1Pos         = new Vector3( 0.25f,  2.0f, -3.0f );
        /// <summary>
        /// World-space layout: term2 sits one unit below term1. cHorizSpacing is the step taken
        /// leftward per digit, so numbers end at the same x and line up on the right.
        /// </summary>
        private Microsoft.DirectX.Vector3 cTerm2Pos         = new Vector3( 0.25f,  1.0f, -3.0f );
        private Microsoft.DirectX.Vector3 cOperationPos     = new Vector3(-0.75f,  0.75f, -3.0f );
        private Microsoft.DirectX.Vector3 cBarPos           = new Vector3( 0.5f,  0.25f, -3.0f );
        private Microsoft.DirectX.Vector3 cHorizSpacing     = new Vector3( 0.5f,  0.0f, 0.0f );
        private Microsoft.DirectX.Vector3 cAnswerPos        = new Vector3( 0.25f, -0.25f, -3.0f );
        private Microsoft.DirectX.Vector3 cCorrectPos       = new Vector3( 2.0f, -2.0f, -4.0f );
        private Microsoft.DirectX.Vector3 cAnswerWrongPos   = new Vector3( -1.0f, -2.0f, -2.0f );
        private Microsoft.DirectX.Vector3 cWrongPos         = new Vector3( 1.5f, -3.0f, -2.0f );
        /// <summary>
        /// cGameSize also supplies the aspect ratio of the projection in ApplyCameraTransforms.
        /// </summary>
        System.Drawing.Size cMenuSize = new System.Drawing.Size( 282, 410 );
        System.Drawing.Size cGameSize = new System.Drawing.Size( 640, 480 );

        /// <summary>
        /// Indexed by character code; InitializeGraphics fills only codes 33 to 127, so space and
        /// control characters stay null.
        /// </summary>
        TextMesh[] m_letters = new TextMesh[128];

		/// <summary>
		/// Holds the Thing objects now animating; it is cleared when a problem, the grade screen or
		/// the menu takes over.
		/// </summary>
		ArrayList m_thingList = new ArrayList();

        private Random m_random = new Random( Environment.TickCount );

        /// <summary>
        /// Width of the widest glyph, used by GenerateStringThings as the advance for characters
        /// that have no mesh, such as space.
        /// </summary>
        float m_maxLetterWidth;

		TextMesh m_plus, m_minus, m_times, m_dividedBy;
		Microsoft.DirectX.Direct3D.Mesh m_bonusHudBar;
		TextMesh m_bonusHud;
		int m_maxBonus;
		/// <summary>
		/// Starts each problem at m_maxBonus, falls each frame while awaiting an answer, and is
		/// then converted to awarded points by CorrectAnswer.
		/// </summary>
		int m_bonus;

        ProblemSetParameters    m_params;

        ProblemSet   m_problemSet;
        Problem      m_curProblem;

        /// <summary>
        /// Count-down hold before the next transition; UpdateGame clamps it to exactly zero, which
        /// the == 0.0f tests rely on.
        /// </summary>
        float        m_timer = 0.0f;
        /// <summary>
        /// True only when every Thing reported Arrived in the last UpdateThings; an empty list also
        /// leaves it true.
        /// </summary>
        bool         m_thingsUpdated = false;

        /// <summary>
        /// Once set, it stops the high-score check in ProblemSetFinished from running again for
        /// this set.
        /// </summary>
        bool         m_nameEntered = false;

        public JalraVan()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            m_doneButton.Hide();
            this.Size = cMenuSize;
            
            // Default parameters are loaded here so a game can start without opening the Setup
            // dialog.
            Config config = new Config();
            config.LoadDefaults();
            config.CopyToParams();
            m_params = config.Params;            
        }

        // class for sorting the high score list
        private class ScoreListComparer : IComparer
        {
            /// <summary>
            /// Sorts by the score sub-item in descending order: 300 against 200 gives -1, so 300
            /// comes first; equal scores give 0. int.Parse throws if the score text is not a
            /// number.
            /// </summary>
            public int Compare(Object x, Object y)
            {
				int compareResult = 0;
				int xScore = int.Parse( ((ListViewItem)x).SubItems[2].Text );
				int yScore = int.Parse( ((ListViewItem)y).SubItems[2].Text );
				if( xScore > yScore ) compareResult = -1;
				else if( yScore > xScore ) compareResult = +1;
                return compareResult;
            }
        } 

		/// <summary>
		/// Window is being disposed
		/// </summary>
		/// <param name="disposing">Whether we are cleaning up managed objects</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_setupButton = new System.Windows.Forms.Button();
			this.m_playButton = new System.Windows.Forms.Button();
			this.m_titlePicture = new System.Windows.Forms.PictureBox();
			this.m_doneButton = new System.Windows.Forms.Button();
			this.m_answerInputBox = new System.Windows.Forms.TextBox();
			this.m_scoreList = new System.Windows.Forms.ListView();
			this.m_num = new System.Windows.Forms.ColumnHeader();
			this.m_name = new System.Windows.Forms.ColumnHeader();
			this.m_score = new System.Windows.Forms.ColumnHeader();
			this.m_date = new System.Windows.Forms.ColumnHeader();
			this.m_nextProblemSetButton = new System.Windows.Forms.Button();
			this.m_quitButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.m_titlePicture)).BeginInit();
			this.SuspendLayout();
			// 
			// m_setupButton
			// 
			this.m_setupButton.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_setupButton.Location = new System.Drawing.Point(99, 346);
			this.m_setupButton.Name = "m_setupButton";
			this.m_setupButton.Size = new System.Drawing.Size(69, 30);
			this.m_setupButton.TabIndex = 0;
			this.m_setupButton.TabStop = false;
			this.m_setupButton.Text = "Setup";
			this.m_setupButton.UseVisualStyleBackColor = true;
			this.m_setupButton.Click += new System.EventHandler(this.m_setupButton_Click);
			// 
			// m_playButton
			// 
			this.m_playButton.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_playButton.Location = new System.Drawing.Point(174, 346);
			this.m_playButton.Name = "m_playButton";
			this.m_playButton.Size = new System.Drawing.Size(88, 30);
			this.m_playButton.TabIndex = 0;
			this.m_playButton.TabStop = false;
			this.m_playButton.Text = "Play";
			this.m_playButton.UseVisualStyleBackColor = true;
			this.m_playButton.Click += new System.EventHandler(this.m_playButton_Click);
			// 
			// m_titlePicture
			// 
			this.m_titlePicture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_titlePicture.Cursor = System.Windows.Forms.Cursors.Default;
			this.m_titlePicture.Image = ((System.Drawing.Image)(global::JalraVan.Properties.Resources.flying_math));
			this.m_titlePicture.Location = new System.Drawing.Point(12, 12);
			this.m_titlePicture.Name = "m_titlePicture";
			this.m_titlePicture.Size = new System.Drawing.Size(250, 106);
			this.m_titlePicture.TabIndex = 2;
			this.m_titlePicture.TabStop = false;
			// 
			// m_doneButton
			// 
			this.m_doneButton.BackColor = System.Drawing.Color.Black;
			this.m_doneButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_doneButton.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_doneButton.ForeColor = System.Drawing.Color.White;
			this.m_doneButton.Location = new System.Drawing.Point(535, 417);
			this.m_doneButton.Name = "m_doneButton";
			this.m_doneButton.Size = new System.Drawing.Size(92, 30);
			this.m_doneButton.TabIndex = 0;
			this.m_doneButton.TabStop = false;
			this.m_doneButton.Text = "Done";
			this.m_doneButton.UseVisualStyleBackColor = false;
			this.m_doneButton.Click += new System.EventHandler(this.m_doneButton_Click);
			// 
			// m_answerInputBox
			// 
			this.m_answerInputBox.BackColor = System.Drawing.Color.Black;
			this.m_answerInputBox.Font = new System.Drawing.Font("Arial", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_answerInputBox.ForeColor = System.Drawing.Color.White;
			this.m_answerInputBox.Location = new System.Drawing.Point(4, 411);
			this.m_answerInputBox.MaxLength = 4;
			this.m_answerInputBox.Name = "m_answerInputBox";
			this.m_answerInputBox.Size = new System.Drawing.Size(100, 39);
			this.m_answerInputBox.TabIndex = 0;
			this.m_answerInputBox.TabStop = false;
			this.m_answerInputBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_answerInputBox_KeyUp);
			this.m_answerInputBox.TextChanged += new System.EventHandler(this.m_answerInputBox_TextChanged);
			this.m_answerInputBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_answerInputBox_KeyDown);
			// 
			// m_scoreList
			// 
			this.m_scoreList.BackColor = System.Drawing.SystemColors.WindowText;
			this.m_scoreList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_num,
            this.m_name,
            this.m_score,
            this.m_date});
			this.m_scoreList.Font = new System.Drawing.Font("Comic Sans MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_scoreList.ForeColor = System.Drawing.Color.White;
			this.m_scoreList.GridLines = true;
			this.m_scoreList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_scoreList.Location = new System.Drawing.Point(12, 124);
			this.m_scoreList.MultiSelect = false;
			this.m_scoreList.Name = "m_scoreList";
			this.m_scoreList.Size = new System.Drawing.Size(250, 216);
			this.m_scoreList.TabIndex = 5;
			this.m_scoreList.TabStop = false;
			this.m_scoreList.UseCompatibleStateImageBehavior = false;
			this.m_scoreList.View = System.Windows.Forms.View.Details;
			this.m_scoreList.SelectedIndexChanged += new System.EventHandler(this.m_scoreList_SelectedIndexChanged);
			// 
			// m_num
			// 
			this.m_num.Text = "";
			this.m_num.Width = 20;
			// 
			// m_name
			// 
			this.m_name.Text = "Name";
			this.m_name.Width = 94;
			// 
			// m_score
			// 
			this.m_score.Text = "Score";
			this.m_score.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_score.Width = 56;
			// 
			// m_date
			// 
			this.m_date.Text = "Date";
			this.m_date.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.m_date.Width = 62;
			// 
			// m_nextProblemSetButton
			// 
			this.m_nextProblemSetButton.BackColor = System.Drawing.Color.Black;
			this.m_nextProblemSetButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_nextProblemSetButton.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_nextProblemSetButton.ForeColor = System.Drawing.Color.White;
			this.m_nextProblemSetButton.Location = new System.Drawing.Point(250, 417);
			this.m_nextProblemSetButton.Name = "m_nextProblemSetButton";
			this.m_nextProblemSetButton.Size = new System.Drawing.Size(150, 30);
			this.m_nextProblemSetButton.TabIndex = 0;
			this.m_nextProblemSetButton.TabStop = false;
			this.m_nextProblemSetButton.Text = "Do More Math!";
			this.m_nextProblemSetButton.UseVisualStyleBackColor = false;
			this.m_nextProblemSetButton.Click += new System.EventHandler(this.m_nextProblemSetButton_Click);
			// 
			// m_quitButton
			// 
			this.m_quitButton.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_quitButton.Location = new System.Drawing.Point(12, 346);
			this.m_quitButton.Name = "m_quitButton";
			this.m_quitButton.Size = new System.Drawing.Size(81, 30);
			this.m_quitButton.TabIndex = 0;
			this.m_quitButton.TabStop = false;
			this.m_quitButton.Text = "Quit";
			this.m_quitButton.UseVisualStyleBackColor = true;
			this.m_quitButton.Click += new System.EventHandler(this.m_quitButton_Click);
			// 
			// JalraVan
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(630, 451);
			this.ControlBox = false;
			this.Controls.Add(this.m_quitButton);
			this.Controls.Add(this.m_nextProblemSetButton);
			this.Controls.Add(this.m_scoreList);
			this.Controls.Add(this.m_answerInputBox);
			this.Controls.Add(this.m_doneButton);
			this.Controls.Add(this.m_titlePicture);
			this.Controls.Add(this.m_playButton);
			this.Controls.Add(this.m_setupButton);
			this.ForeColor = System.Drawing.SystemColors.WindowText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "JalraVan";
			this.ShowIcon = false;
			this.Text = "Kiki\'s Flying Math";
			((System.ComponentModel.ISupportInitialize)(this.m_titlePicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Creates a windowed hardware device on adapter 0, then builds one flat mesh per printable
		/// character along with the operator and HUD meshes. Zero extrusion makes every glyph flat.
		/// </summary>
		public void InitializeGraphics()
		{
            PresentParameters presentParams = new PresentParameters();
            presentParams.Windowed = true;
            presentParams.SwapEffect = SwapEffect.Discard;

            m_device = new Device( 
				0,
				DeviceType.Hardware,
				this, 
				CreateFlags.HardwareVertexProcessing, 
				presentParams
			);
			
            float deviation = 0.0f;
            float extrusion = 0.0f;
            System.Drawing.Font font = new System.Drawing.Font(FontFamily.GenericSansSerif,9, FontStyle.Bold);
            System.Drawing.Font symbolFont = new System.Drawing.Font("Symbol",9, FontStyle.Bold);
            m_maxLetterWidth = 0.0f;
            // Starts at 33, which leaves space and all control codes without a mesh.
            for( int ch = 33; ch < 128; ch++ )
            {
                char character = (char)ch;
                m_letters[ch] = new TextMesh( m_device, font, character.ToString(), deviation, extrusion );
                if( m_letters[ch].Width > m_maxLetterWidth )
                    m_maxLetterWidth = m_letters[ch].Width;
            }

			m_plus       = new TextMesh( m_device, font,       "+", deviation, extrusion );
			m_minus      = new TextMesh( m_device, font,       "-", deviation, extrusion );
            // Times and divided-by come from the Symbol font, unlike plus and minus, which use the
            // sans-serif font.
            m_times      = new TextMesh( m_device, symbolFont, "´", deviation, extrusion );
            m_dividedBy  = new TextMesh( m_device, symbolFont, "¸", deviation, extrusion );

			m_bonusHud	    = new TextMesh( m_device, font, "Bonus", deviation, extrusion );

            // A box 2 wide and 0.5 high with no depth; RenderGame scales it along x to show how
            // much bonus is left.
            m_bonusHudBar   = Mesh.Box( m_device, 2f, 0.5f, 0f );
		}

        /// <summary>
        /// Writes the default table first when no score file exists in the working directory, so
        /// LoadHighScores always finds a file.
        /// </summary>
        public void InitializeData()
        {
            // load high scores
            if( !System.IO.File.Exists( "scores.txt" ) )
                CreateHighScores();
            LoadHighScores();

        }

        // load high scores from file
        private void LoadHighScores()
		{
            // Each record is four lines (rank, name, score, date), the same order SaveHighScores
            // writes them.
            m_scoreList.Items.Clear();
			System.IO.StreamReader reader = System.IO.File.OpenText( "scores.txt" );
			while( !reader.EndOfStream )
			{
				string[] strItems = new string[4];
                strItems[0] = reader.ReadLine();
                strItems[1] = reader.ReadLine();
                strItems[2] = reader.ReadLine();
                strItems[3] = reader.ReadLine();
                ListViewItem item = new ListViewItem( strItems );
                m_scoreList.Items.Add( item );
			}
            reader.Close();

            // Sorting also renumbers the rank column, so the rank stored in the file is replaced.
            SortHighScores();
        }

        // save high scores to file
        private void SaveHighScores()
		{
			// Rewrites the whole file from the current list contents.
			System.IO.StreamWriter writer = System.IO.File.CreateText( "scores.txt" );
            for( int i = 0; i < m_scoreList.Items.Count; i++ )
            {
                ListViewItem item = m_scoreList.Items[i];
                writer.WriteLine( item.SubItems[0].Text );
                writer.WriteLine( item.SubItems[1].Text );
                writer.WriteLine( item.SubItems[2].Text );
                writer.WriteLine( item.SubItems[3].Text );
            }
            writer.Close();
        }

        // sort list in the form
        private void SortHighScores()
        {
            // Setting the sorter and calling Sort orders the list by score; the loop then writes
            // 1-based ranks into the first column.
            m_scoreList.ListViewItemSorter = new ScoreListComparer();
            m_scoreList.Sort();

            for( int i = 0; i < m_scoreList.Items.Count; i++ )
            {
                ListViewItem item = m_scoreList.Items[i];
                item.Text = (i+1).ToString();
            }
        }

        // utility function for populating the initial list
        ListViewItem CreateHighScore( string name, int score )
        {
            // The rank column starts empty and SortHighScores fills it; "MMM d" gives an
            // abbreviated month and the day.
            ListViewItem item = new ListViewItem( "" );
            item.SubItems.Add( name );
            item.SubItems.Add( score.ToString() );
            item.SubItems.Add( System.DateTime.Now.ToString( "MMM d" ) );
            return item;
        }

        // add a new score to the form to sort and save
        private void AddHighScore( string name, int score )
        {
            // Sorts and saves on every add, so CreateHighScores writes the file ten times.
            ListViewItem item = CreateHighScore( name, score );
            m_scoreList.Items.Add( item );
            SortHighScores();
            SaveHighScores();
        }

        // used when the score file doesn't exist, populate the list
        private void CreateHighScores()
        {
            // Insertion order does not matter, because each AddHighScore re-sorts; 160 before 170
            // still ends up ranked correctly.
            AddHighScore( "Nobody", 300 );
            AddHighScore( "Nobody", 200 );
            AddHighScore( "Nobody", 190 );
            AddHighScore( "Nobody", 180 );
            AddHighScore( "Nobody", 160 );
            AddHighScore( "Nobody", 170 );
            AddHighScore( "Nobody", 80 );
            AddHighScore( "Nobody", 40 );
            AddHighScore( "Nobody", 20 );
            AddHighScore( "Nobody", 10 );
        }
        
        /// <summary>
        /// With white ambient light, the ambient colour of each material decides the colour seen on
        /// screen.
        /// </summary>
        protected void ApplyLighting()
        {
            m_device.RenderState.Lighting = true;
            m_device.RenderState.Ambient = Color.White;
        }

        protected void ApplyCameraTransforms()
        {
            // NOTE: the origin of the XY plane is at the screen center with the Z axis coming out of the monitor.
            m_device.Transform.World = Matrix.Identity;
            // The camera sits 10 units from the origin on negative z, looking at the origin with y
            // up; points with smaller z are nearer to it.
            m_device.Transform.View = Matrix.LookAtLH( 
                new Vector3( 0, 0, -10 ),   //<position
                new Vector3( 0, 0, 0 ),     //<target
                new Vector3( 0, 1, 0 ));    //<up vector
            // 60-degree field of view. With a near plane of 1, anything closer to the camera than
            // z = -9 is clipped.
            m_device.Transform.Projection = Matrix.PerspectiveFovLH( 
                (float)Math.PI / 3,             //<field of view
                (float)cGameSize.Width/cGameSize.Height,  //<aspect ratio
                1.0f,                          //<near clipping plane
                100.0f );                      //<far clipping plane
        }

        /// <summary>
        /// Draws every Thing, then adds the bonus label and bar only while an answer is awaited.
        /// </summary>
        private void RenderGame()
        {
            ApplyCameraTransforms();
            ApplyLighting();

            m_device.RenderState.CullMode = Cull.Clockwise;
			m_device.RenderState.FillMode = Microsoft.DirectX.Direct3D.FillMode.Solid;
			for( int i = 0; i < m_thingList.Count; i++ )
			{
                Thing thing = m_thingList[i] as Thing;
                thing.Render();
			}
            if( m_gameState == GameState.AwaitingAnswer )
            {
				Material barMat = new Material();
				// The label is red only when the bonus has run out; otherwise it keeps the
				// material left on the device by the draw before it.
				if( 0 == m_bonus )
				{
					barMat.Ambient = Color.Red;
					m_device.Material = barMat;
				}
				m_device.Transform.World = Matrix.Translation( -6.0f, 6.2f, 3.0f ) * m_bonusHud.Matrix;
				m_bonusHud.Draw();
                barMat.Ambient = Color.Green;
                m_device.Material = barMat;
                // With f = m_bonus / m_maxBonus, the 2-wide box is scaled to width 2f and centred
                // at x = -4.4 + f, so its left edge stays at -4.4. For example, f = 0.5 spans -4.4
                // to -3.4.
                m_device.Transform.World = Matrix.Scaling( (float)m_bonus / m_maxBonus, 1.0f, 1.0f ) * Matrix.Translation( -6.0f + 1.6f + (float)m_bonus/m_maxBonus, 6.4f, 3.0f );
				m_bonusHudBar.DrawSubset(0);
            }            
        }

        /// <summary>
        /// Clears only the colour target to black, draws one scene and presents it; in MainMenu it
        /// returns at once.
        /// </summary>
        public void Render()
        {
            if( m_gameState == GameState.MainMenu )
                return;

            m_device.Clear( ClearFlags.Target, Color.Black, 1.0f, 0 );
            m_device.BeginScene();

            RenderGame();

            m_device.EndScene();
            m_device.Present();
        }

        /// <summary>
        /// Advances each Thing one step and records whether all of them have reached their
        /// destinations.
        /// </summary>
        private void UpdateThings()
        {
            m_thingsUpdated = true; 
            for( int i = 0; i < m_thingList.Count; i++ )
            {
                Thing thing = m_thingList[i] as Thing;
                thing.Update();
                if( !thing.Arrived )
                    m_thingsUpdated = false;
            } 
		}

		private void AddThing( TextMesh thingMesh, Vector3 startPos, Vector3 endPos, Color thingColor ) 
		{
            Thing newObject = new Thing( m_device, thingMesh, thingColor, startPos, endPos );  
            m_thingList.Add( newObject );
		}

        /// <summary>
        /// Called once per frame; most cases wait for both the hold timer and the animation before
        /// moving on.
        /// </summary>
        private void UpdateGameState()
        {
            switch( m_gameState )
            {
                case GameState.MainMenu :
                    break;

                case GameState.DisplayingProblem :
                    if( m_thingsUpdated )
                        SetGameState( GameState.AwaitingAnswer );
                    break;
                    
                case GameState.AwaitingAnswer :
                    // Decreases by Program.TickDelta each frame and is clamped at zero, so a slow
                    // answer earns no bonus.
                    m_bonus -= Program.TickDelta;
                    if( m_bonus < 0 )
                        m_bonus = 0;
                    break;
                    
                case GameState.AnswerCorrect :
                    // Until the hold ends, every letter gets a new random colour each frame.
                    if( m_timer == 0.0f && m_thingsUpdated )
                    {
                        ClearProblem();
                    }
                    else foreach( Thing thing in m_thingList )
                    {
						// Each channel is 0x40 plus Next(0xbf), so from 0x40 to 0xFE; the shifts
						// pack the channels into one integer in red, green, blue order.
						int newColor = 0x40 + m_random.Next(0xbf);
                        newColor <<= 8;
						newColor += 0x40 + m_random.Next(0xbf);
                        newColor <<= 8;
						newColor += 0x40 + m_random.Next(0xbf);
                        thing.SetColor( Color.FromArgb( newColor ) );
                    }
                    break;
                    
                case GameState.AnswerWrong :
                    if( m_timer == 0.0f && m_thingsUpdated )
                    {
                        ClearProblem();                    
                    }
                    break;
                    
                case GameState.ClearingProblem :
                    if( m_timer == 0.0f && m_thingsUpdated )
                    {
                        NextProblem();                    
                    }
                    break;
                    
                case GameState.ProblemSetFinished :
                    // After the 5-second grade hold and the letters' arrival, the buttons are
                    // shown and the lowest table score is found. For example, if the lowest is 10
                    // and the set scored 50, EnterName replaces that entry. While no entry is
                    // beaten, the scan runs again every frame.
                    if( m_timer == 0.0f && m_thingsUpdated )
                    {
                        m_nextProblemSetButton.Show();
                        m_doneButton.Show();
						if( !m_nameEntered )
						{
							ListViewItem oldItem = null;
							// Start value above any score in the table, so the first entry becomes
							// the first minimum.
							int oldScore = 99999999;
							for( int i = 0; i < m_scoreList.Items.Count; i++ )
							{
								ListViewItem item = m_scoreList.Items[i];
								int itemScore = int.Parse( item.SubItems[2].Text );
								if( itemScore < oldScore )
								{
									oldScore = itemScore;
									oldItem = item;
								}
							}
							if( oldItem != null )
							{
								if( oldScore < m_problemSet.Score )
									EnterName( oldItem );
							}
							else
							{
								// An empty table has nothing to replace, so the check is simply
								// marked done.
								m_nameEntered = true;
							}
						}
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Things are updated first so m_thingsUpdated is current when the state is examined; the
        /// timer is decremented last and clamped to zero.
        /// </summary>
        public void UpdateGame()
        {
            if( m_gameState != GameState.MainMenu )
            {
                UpdateThings();
            }
            UpdateGameState();
            if( m_timer > 0.0f )
            {
                m_timer -= Program.DeltaTime;
                if( m_timer < 0.0f )
                    m_timer = 0.0f;
            }
        }
        
        /// <summary>
        /// Must follow InitializeGraphics, because m_device is null before that.
        /// </summary>
        public void DisposeGraphics()
        {
            m_device.Dispose();
        }

		private void GenerateThings( Vector3 pos, string str )
        {
            GenerateThings( pos, str, Color.White );
        }
		/// <summary>
		/// All characters share one random start point in the cube from -10 to 10. They are placed
		/// right to left, so the last character lands on pos: "12" at cTerm1Pos puts '2' at x 0.25
		/// and '1' at -0.25.
		/// </summary>
		private void GenerateThings( Vector3 pos, string str, Color theColor )
		{
            Microsoft.DirectX.Vector3 startPos = new Vector3( (float)(m_random.NextDouble()*20.0f - 10.0f), (float)(m_random.NextDouble()*20.0f - 10.0f), (float)(m_random.NextDouble()*20.0f - 10.0f) );
            for( int i = str.Length - 1; i >= 0; i-- )
            {
                // Characters with no mesh, such as space, pass a null mesh to AddThing here.
                AddThing( m_letters[str[i]], startPos, pos, theColor );
                pos -= cHorizSpacing;
            }
		}

        /// <summary>
        /// Flies a single mesh, such as an operator symbol, to pos from its own random start.
        /// </summary>
        private void GenerateThings( Microsoft.DirectX.Vector3 pos, TextMesh mesh )
        {
            Color theColor = Color.White;
            Microsoft.DirectX.Vector3 startPos = new Vector3( (float)(m_random.NextDouble()*20.0f - 10.0f), (float)(m_random.NextDouble()*20.0f - 10.0f), (float)(m_random.NextDouble()*20.0f - 10.0f) );
            AddThing( mesh, startPos, pos, theColor );
        }

        /// <summary>
        /// Six minus glyphs, each with its own start point, 0.25 apart, running leftward from x 0.5
        /// to -0.75 to form the answer bar.
        /// </summary>
        private void GenerateBar( Microsoft.DirectX.Vector3 pos )
        {
            Color theColor = Color.White;
            for( int i = 0; i < 6; i++ )
            {
                Microsoft.DirectX.Vector3 startPos = new Vector3( (float)(m_random.NextDouble()*20.0f - 10.0f), (float)(m_random.NextDouble()*20.0f - 10.0f), (float)(m_random.NextDouble()*20.0f - 10.0f) );
                AddThing( m_minus, startPos, pos, theColor );
                pos -= new Vector3( 0.25f, 0.0f, 0.0f );
            }
        }
        private void GenerateWordThings( Vector3 pos, string word )
        {
            GenerateWordThings( pos, word, Color.White );
        }
        /// <summary>
        /// Like GenerateThings, but each letter steps left by its own width plus 0.1, so
        /// proportional letters right-align at pos.
        /// </summary>
        private void GenerateWordThings( Vector3 pos, string word, Color theColor )
        {
            Vector3 startPos = new Vector3( (float)(m_random.NextDouble()*20.0f - 10.0f), 
                (float)(m_random.NextDouble()*20.0f - 10.0f), 
                (float)(m_random.NextDouble()*20.0f - 10.0f) );
            for( int i = word.Length - 1; i >= 0; i-- )
            {
                TextMesh letter = m_letters[word[i]];
                AddThing( letter, startPos, pos, theColor );
                pos -= new Vector3( letter.Width + 0.1f, 0.0f, 0.0f );
            }

        }

        /// <summary>
        /// Lays text left to right from pos; every glyph starts at the camera position, so the text
        /// flies out from the viewer. Each glyph is centred by advancing half its width, placing
        /// it, then advancing half its width plus 0.05.
        /// </summary>
        private void GenerateStringThings( Vector3 pos, string theString, Color theColor )
        {
            Vector3 startPos = new Vector3( 0.0f, 0.0f, -10.0f );
            for( int i = 0; i < theString.Length; i++ )
            {
                int ch = theString[i];
                TextMesh letter = m_letters[ch];
                // Characters with no mesh, such as space, add no Thing and only advance by the
                // widest glyph width.
                if( letter == null )
                {
                    pos += new Vector3( m_maxLetterWidth, 0.0f, 0.0f );
                    continue;
                }
                pos += new Vector3( letter.Width / 2.0f, 0.0f, 0.0f ); 
                AddThing( letter, startPos, pos, theColor );
                pos += new Vector3( letter.Width / 2.0f + 0.05f, 0.0f, 0.0f ); 
            }

        }

        /// <summary>
        /// MaxBonus is read once here, so the value in effect when Play is pressed applies for the
        /// rest of the game.
        /// </summary>
        private void StartGame()
        {
            m_maxBonus = m_params.MaxBonus;
            NextProblemSet();
        }

        /// <summary>
        /// Done is visible during a set only when the parameters allow leaving early.
        /// </summary>
        private void NextProblemSet()
        {
            m_nameEntered = false;
            m_nextProblemSetButton.Hide();
            if( m_params.AllowExit )
                m_doneButton.Show();
            else
                m_doneButton.Hide();

            m_problemSet = new ProblemSet();
            m_problemSet.Make( m_params );

			DisplayProblem();
        }

        /// <summary>
        /// Clears the previous letters, focuses the answer box so typing goes straight in, and
        /// resets the bonus to its maximum.
        /// </summary>
        private void DisplayProblem()
        {
            m_thingList.Clear();
            m_answerInputBox.Select();
            // CurProblem is a zero-based index that NextProblem advances.
            int curProblem = m_problemSet.CurProblem;
            m_curProblem = m_problemSet.GetProblem( curProblem );
            SetGameState( GameState.DisplayingProblem );

            string term1, term2;
            term1 = m_curProblem.Term1.ToString();
            term2 = m_curProblem.Term2.ToString();

            GenerateThings( cTerm1Pos, term1 );
            GenerateThings( cTerm2Pos, term2 );

            TextMesh operation = null;  // mesh

            switch( m_curProblem.Type )
            {
                case ProblemType.Addition:
                    operation = m_plus;
                    break;
                case ProblemType.Subtraction:
                    operation = m_minus;
                    break;
                case ProblemType.Multiplication:
                    operation = m_times;
                    break;
                case ProblemType.Division:
                    operation = m_dividedBy;
                    break;
            }
            GenerateThings( cOperationPos, operation );
            GenerateBar( cBarPos );
            m_bonus = m_maxBonus;
        }

        /// <summary>
        /// Grade() is rounded up to a whole percent before the letter grade is chosen, so 84.2
        /// becomes 85 and gives "B+".
        /// </summary>
        private void DisplayGrade()
        {
			// destroy all the things in the air
			m_thingList.Clear();

            // display the results of the problem set: Score, Grade 
            int percentage = (int)Math.Ceiling(m_problemSet.Grade());
            string gradeStr = "";
            Color gradeColor = Color.White;
            if( percentage >= 90 )
            {
                gradeStr = "A";
                if( percentage >= 95 )
                    gradeStr += "+";
                gradeColor = Color.Green;
            }
            else
            if( percentage >= 80 )
            {
                gradeStr = "B";
                if( percentage >= 85 )
                    gradeStr += "+";
                gradeColor = Color.YellowGreen;
            }
            else
            if( percentage >= 70 )
            {
                gradeStr = "C";
                if( percentage >= 75 )
                    gradeStr += "+";
                gradeColor = Color.Yellow;
            }
            else
            if( percentage >= 60 )
            {
                gradeStr = "D";
                if( percentage >= 65 )
                    gradeStr += "+";
                gradeColor = Color.Orange;
            }
            else
            {
                gradeStr = "F";
                gradeColor = Color.Red;
            }

            SetGameState( GameState.ProblemSetFinished );

            GenerateStringThings( new Vector3( -5.0f, 3.0f, 2.0f ), "Problem Set Completed", Color.White );
            GenerateStringThings( new Vector3( -5.0f, 2.0f, 2.0f ), "Right = " + percentage.ToString() + "%", Color.White );
            GenerateStringThings( new Vector3( -5.0f, 1.0f, 2.0f ), "Grade = " + gradeStr, gradeColor );
            GenerateStringThings( new Vector3( -5.0f, 0.0f, 2.0f ), "Score = " + m_problemSet.Score.ToString(), Color.LightBlue );
            // Holds the grade screen for 5 seconds before the buttons and the high-score check.
            m_timer = 5.0f;
        }

        /// <summary>
        /// Shows the answer and "CORRECT", holds for 2 seconds, and turns the remaining bonus into
        /// points.
        /// </summary>
        private void CorrectAnswer()
        {
            SetGameState( GameState.AnswerCorrect );

            GenerateThings( cAnswerPos, m_curProblem.Answer.ToString() );
            
            m_timer = 2.0f;

            GenerateWordThings( cCorrectPos, "CORRECT" );

            m_curProblem.Correct = true;

			// Integer division: a bonus of 5000 in a set of 10 problems gives 5 * 100 / 10 = 50.
			// Anything under 1000 gives 0.
			m_bonus = (m_bonus / 1000) * 100 / m_problemSet.NumProblems;
			m_curProblem.Bonus = m_bonus;
        }

        /// <summary>
        /// Shows the correct answer in green, then what was typed followed by " is", and "WRONG" in
        /// red, held for 3 seconds.
        /// </summary>
        private void WrongAnswer()
        {
            SetGameState( GameState.AnswerWrong );

            GenerateThings( cAnswerPos, m_curProblem.Answer.ToString(), Color.Green );
			m_timer = 3.0f;
            GenerateStringThings( cAnswerWrongPos, m_answerInputBox.Text + " is", Color.Red );
            GenerateWordThings( cWrongPos, "WRONG", Color.Red );
        }

        /// <summary>
        /// Sends every current Thing to one random far point (x and y from -10 to 9, z = 30) and
        /// restarts its movement timer.
        /// </summary>
        private void ClearProblem()
        {
            SetGameState( GameState.ClearingProblem );

            m_answerInputBox.Clear();

            Microsoft.DirectX.Vector3 toPos = new Microsoft.DirectX.Vector3( m_random.Next(20) - 10, m_random.Next(20) - 10, 30 );
            foreach( Thing thing in m_thingList )
            {
                thing.SetDestPos( toPos );
                thing.ResetTimer();
            }

            // The bonus is shown only for a correct answer that earned more than zero. Each line
            // is drawn twice, 0.1 apart in z, in two shades.
            if( (m_bonus > 0) && (m_curProblem.Correct) )
            {
                GenerateStringThings( new Vector3( -1.4f, -1.0f, -5.0f ), "BONUS", Color.Blue );
                GenerateStringThings( new Vector3( -1.4f, -1.0f, -5.1f ), "BONUS", Color.LightBlue );
                GenerateStringThings( new Vector3( -0.5f, -2.0f, -3.0f ), m_bonus.ToString(), Color.Green );
                GenerateStringThings( new Vector3( -0.5f, -2.0f, -3.1f ), m_bonus.ToString(), Color.YellowGreen );

            	// Without a bonus the timer is already zero, so ClearingProblem moves on as soon
            	// as the Things arrive.
            	m_timer = 2.0f;
			}
        }

        /// <summary>
        /// The dialog is modal. The beaten entry is removed before the new one is added, so the
        /// table keeps its size.
        /// </summary>
        private void EnterName( ListViewItem oldItem )
        {
            EnterName enterNameDialog = new EnterName( m_problemSet.Score );
            enterNameDialog.ShowDialog();
            m_scoreList.Items.Remove( oldItem );
            AddHighScore( enterNameDialog.PlayerName, m_problemSet.Score );
			m_nameEntered = true;
        }
        /// <summary>
        /// After the last index, NumProblems - 1, the grade screen is shown instead of another
        /// problem.
        /// </summary>
        private void NextProblem()
        {
            int curProblem = m_problemSet.CurProblem;
            if( curProblem == m_problemSet.NumProblems - 1 )
            {
                DisplayGrade();
            }
            else // start the next problem
            {
                m_problemSet.CurProblem = curProblem + 1;
                DisplayProblem();
            }
        }

        /// <summary>
        /// Going back to MainMenu stops Render from drawing and UpdateThings from running.
        /// </summary>
        private void EndGame()
        {
            m_problemSet = null;
            SetGameState( GameState.MainMenu );
            m_thingList.Clear();
        }

        // events

		// menu form events (forms designer code)

        private void m_setupButton_Click( object sender, System.EventArgs e )
        {
            // The parameters change only when the dialog closes with OK.
            Config config = new Config();
            DialogResult result = config.ShowDialog();
            if( result == DialogResult.OK )
            {
                m_params = config.Params;
            }
        }

        private void m_playButton_Click( object sender, System.EventArgs e )
        {
			// hide main menu
            m_playButton.Hide();
            m_setupButton.Hide();
            m_titlePicture.Hide();
            m_scoreList.Hide();
			m_quitButton.Hide();
			m_nextProblemSetButton.Hide();
			// Shown here, but NextProblemSet then hides it again unless AllowExit is set.
			m_doneButton.Show();

            // resize window
			this.Size = cGameSize;

            // start game
            StartGame();
        }

		// game form events (forms designer code)

        private void m_doneButton_Click( object sender, System.EventArgs e )
        {
            // show main menu
            m_playButton.Show();
            m_setupButton.Show();
            m_titlePicture.Show();
            m_scoreList.Show();
			m_quitButton.Show();
			m_doneButton.Hide();

            // resize window          
            this.Size = cMenuSize;

            // end game
            EndGame();

            // Forces a repaint, because Render no longer draws once the state is MainMenu.
            Invalidate();
        }

        private void m_answerInputBox_TextChanged(object sender, System.EventArgs e)
        {
        }

		// input control events (forms designer code)

		private void m_answerInputBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Keys are ignored outside AwaitingAnswer, so Return cannot submit twice or submit
			// during the animation.
			if( GetGameState() != GameState.AwaitingAnswer ) 
			{
                e.Handled = true;
                return;
            }
            if( e.KeyCode == Keys.Return )
            {
                // The check is an exact text match, so "07" for 7 is wrong. KeyDown blocks the
                // minus key, so a negative answer can never match.
                if( (m_curProblem.Answer.ToString() == m_answerInputBox.Text) )
					CorrectAnswer();
				else
					WrongAnswer();
			}
        }

        private void m_answerInputBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only Backspace and the top-row digit keys D0..D9 get through; every other key,
            // numpad digits included, is suppressed.
            if( (e.KeyCode != Keys.Back) )
            {
                // D0 to D9 are consecutive Keys values, so one range test covers them. Suppressing
                // Return here does not stop its KeyUp, where the answer is checked.
                if( (e.KeyCode < Keys.D0) || (e.KeyCode > Keys.D9) )
                {
                    e.SuppressKeyPress = true;
                }
            }
        }

		// results form events (forms designer code)

        private void m_nextProblemSetButton_Click(object sender, System.EventArgs e)
        {
            // Starts a fresh set with the same parameters and the bonus maximum already captured.
            NextProblemSet();
        }

        private void m_scoreList_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }

        private void m_quitButton_Click(object sender, System.EventArgs e)
        {
            // Ends the message loop without going through the Done path, so no game state is reset
            // first.
            Application.Exit();
        }
	}
}
