using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace WindowsApplication6
{
	/// <summary>
	/// Drives the real Form1 as a user does: types the dimension, clicks its buttons and
	/// answers the modal message boxes and save dialog they open.
	/// </summary>
	public class Form1Tests : IDisposable
	{
		private Form1 form = new Form1();

		public Form1Tests()
		{
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		/// <summary>
		/// Clicks the named button. A timer started before the click runs inside the modal loop:
		/// it answers OK to each message box, and fills the save dialog with savePath (or cancels it
		/// when savePath is null). Returns "message" or "save" for each modal form seen, in order.
		/// </summary>
		private List<string> Click(string button, string savePath)
		{
			List<string> seen = new List<string>();
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form modal = Application.OpenForms[Application.OpenForms.Count - 1];
				if(modal == form || !modal.Visible)
					return;
				ComboBox fileName = null;
				foreach(Control c in modal.Controls)
					if(c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList)
						fileName = (ComboBox)c;
				if(fileName == null)
				{
					seen.Add("message");
					modal.AcceptButton.PerformClick();
				}
				else
				{
					seen.Add("save");
					if(savePath == null)
						modal.CancelButton.PerformClick();
					else
					{
						fileName.Text = savePath;
						// Posted, so that the overwrite prompt it may open gets ticks of its own.
						modal.BeginInvoke(new MethodInvoker(modal.AcceptButton.PerformClick));
					}
				}
			};
			timer.Start();
			((Button)form.Controls[button]).PerformClick();
			timer.Stop();
			timer.Dispose();
			return seen;
		}

		private DataTable Generate(string dimension)
		{
			form.Controls["txtDim"].Text = dimension;
			Assert.Empty(Click("btnGenerate", null));
			return (DataTable)((DataGrid)form.Controls["dgMatrix"]).DataSource;
		}

		private static string Rows(DataTable table)
		{
			List<string> rows = new List<string>();
			foreach(DataRow row in table.Rows)
				rows.Add(string.Join(" ", row.ItemArray));
			return string.Join(" / ", rows);
		}

		[Fact]
		public void GenerateBuildsTheMagicSquare()
		{
			Assert.Equal("8 1 6 / 3 5 7 / 4 9 2", Rows(Generate("3")));
			Assert.True(form.Controls["dgMatrix"].Visible);

			DataTable table = Generate("5");
			Assert.Equal(5, table.Rows.Count);
			Assert.Equal(5, table.Columns.Count);
			int[] rows = new int[5], columns = new int[5];
			int diagonal = 0, antiDiagonal = 0;
			bool[] used = new bool[26];
			for(int i = 0; i < 5; i++)
			{
				for(int j = 0; j < 5; j++)
				{
					int value = int.Parse((string)table.Rows[i][j]);
					Assert.False(used[value]);
					used[value] = true;
					rows[i] += value;
					columns[j] += value;
					if(i == j)
						diagonal += value;
					if(i + j == 4)
						antiDiagonal += value;
				}
			}
			Assert.All(rows, sum => Assert.Equal(65, sum));
			Assert.All(columns, sum => Assert.Equal(65, sum));
			Assert.Equal(65, diagonal);
			Assert.Equal(65, antiDiagonal);
		}

		[Theory]
		[InlineData("")]
		[InlineData("abc")]
		[InlineData("4")]
		[InlineData("-3")]
		public void GenerateRejectsBadDimensions(string dimension)
		{
			form.Controls["txtDim"].Text = dimension;
			Assert.Equal(new[] { "message" }, Click("btnGenerate", null));
			Assert.Null(((DataGrid)form.Controls["dgMatrix"]).DataSource);
			Assert.False(form.Controls["dgMatrix"].Visible);
		}

		[Fact]
		public void WriteXmlSavesTheTableEachTimeAndNothingOnCancel()
		{
			Generate("3");
			// The save dialog starts in the folder it last saved to and fails when that is gone, so
			// the folder is kept and only its files are deleted.
			string folder = Path.Combine(Path.GetTempPath(), "WindowsApplication6.Tests");
			Directory.CreateDirectory(folder);
			try
			{
				// A file another program holds open can't be written; the next save still works.
				string locked = Path.Combine(folder, "locked.xml");
				using(new FileStream(locked, FileMode.Create, FileAccess.Write, FileShare.None))
					Assert.Equal(new[] { "save", "message", "message" }, Click("btnWriteXml", locked));

				foreach(string name in new[] { "first.xml", "second.xml" })
				{
					string path = Path.Combine(folder, name);
					Assert.Equal(new[] { "save", "message" }, Click("btnWriteXml", path));
					DataSet read = new DataSet();
					read.ReadXml(path);
					Assert.Equal("magicMatrix", read.DataSetName);
					Assert.Equal("MagicMatrix", read.Tables[0].TableName);
					Assert.Equal("8 1 6 / 3 5 7 / 4 9 2", Rows(read.Tables[0]));
				}

				Assert.Equal(new[] { "save" }, Click("btnWriteXml", null));
				Assert.Equal(3, Directory.GetFiles(folder).Length);
			}
			finally
			{
				foreach(string file in Directory.GetFiles(folder))
					File.Delete(file);
			}
		}

		[Fact]
		public void WriteXmlBeforeGenerateOnlyShowsItsMessage()
		{
			Assert.Equal(new[] { "message" }, Click("btnWriteXml", null));
		}
	}
}
