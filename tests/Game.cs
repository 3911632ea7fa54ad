using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalraVan
{
	/// <summary>
	/// Starts the game as Program.Main does and drives it the way its own event handlers do.
	/// </summary>
	static class Game
	{
		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		/// <summary>
		/// A first start: a folder of its own (with the given scores.txt, if any) and empty
		/// settings.
		/// </summary>
		public static void FirstStart(params string[] scores)
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			Environment.CurrentDirectory = folder;
			if (scores.Length > 0)
				File.WriteAllLines("scores.txt", scores);
			RegistryKey key = Application.CommonAppDataRegistry;
			foreach (string name in key.GetValueNames())
				key.DeleteValue(name);
			Program.m_random = new Random(1);
		}

		/// <summary>
		/// Opens the main form after a first start, in Program.Main's order.
		/// </summary>
		public static JalraVan NewForm(params string[] scores)
		{
			FirstStart(scores);
			JalraVan form = new JalraVan();
			form.InitializeGraphics();
			form.Show();
			form.InitializeData();
			return form;
		}

		public static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, Members).GetValue(owner);
		}

		public static void Set(object owner, string field, object value)
		{
			owner.GetType().GetField(field, Members).SetValue(owner, value);
		}

		public static object Call(object owner, string method, params object[] args)
		{
			return owner.GetType().GetMethod(method, Members).Invoke(owner, args);
		}

		public static void Click(object owner, string button)
		{
			Get<Button>(owner, button).PerformClick();
		}

		/// <summary>
		/// Runs the game's update loop at 100 ms a tick until done says so.
		/// </summary>
		public static void Until(JalraVan form, Func<bool> done)
		{
			Program.m_tickDelta = 100;
			for (int i = 0; i < 1000 && !done(); i++)
				form.UpdateGame();
			Assert.True(done());
		}

		public static void Until(JalraVan form, JalraVan.GameState state)
		{
			Until(form, () => form.GetGameState() == state);
		}

		/// <summary>
		/// Types the answer into the answer box and presses Enter.
		/// </summary>
		public static void Answer(JalraVan form, string text)
		{
			Get<TextBox>(form, "m_answerInputBox").Text = text;
			Call(form, "m_answerInputBox_KeyUp", form, new KeyEventArgs(Keys.Return));
		}

		public static Problem Current(JalraVan form)
		{
			return Get<Problem>(form, "m_curProblem");
		}

		/// <summary>
		/// The text that the things in the air of the given colour spell, without spaces.
		/// </summary>
		public static string Drawn(JalraVan form, Color color)
		{
			TextMesh[] letters = Get<TextMesh[]>(form, "m_letters");
			string text = "";
			foreach (Thing thing in Get<ArrayList>(form, "m_thingList"))
				if (thing.GetColor() == color)
					text += (char)Array.IndexOf(letters, Get<TextMesh>(thing, "m_mesh"));
			return text;
		}

		/// <summary>
		/// Answers each problem of the set right or wrong, then waits for the grade screen's
		/// buttons.
		/// </summary>
		public static void PlaySet(JalraVan form, params bool[] right)
		{
			foreach (bool isRight in right)
			{
				Until(form, JalraVan.GameState.AwaitingAnswer);
				Answer(form, (Current(form).Answer + (isRight ? 0 : 1)).ToString());
			}
			Until(form, () => Get<Button>(form, "m_nextProblemSetButton").Visible);
		}

		/// <summary>
		/// Hands the first shown dialog of type T to act, from inside its modal loop.
		/// </summary>
		public static Timer WhenShown<T>(Action<T> act) where T : Form
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is T && form.Visible)
					{
						timer.Dispose();
						act((T)form);
						return;
					}
				}
			};
			timer.Start();
			return timer;
		}
	}
}
