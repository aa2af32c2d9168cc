/*
 * Builds an odd-order magic square from the number typed into the text box, shows it in a grid,
 * and can save the shown square as XML. The Generate handler checks the input, makes one string
 * column per matrix column, fills rows from ConstructMagicMatrix and binds the table. dtMatrix is
 * the state shared with the Write XML handler, which refuses to save until a table exists.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace WindowsApplication6
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtDim;
		private System.Windows.Forms.Button btnGenerate;
		private System.Windows.Forms.Label lblDim;
		private System.Windows.Forms.DataGrid dgMatrix;
		private System.Data.DataTable dtMatrix;
		private System.Windows.Forms.Button btnWriteXml;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this.txtDim = new System.Windows.Forms.TextBox();
			this.btnGenerate = new System.Windows.Forms.Button();
			this.lblDim = new System.Windows.Forms.Label();
			this.dgMatrix = new System.Windows.Forms.DataGrid();
			this.btnWriteXml = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.dgMatrix)).BeginInit();
			this.SuspendLayout();
			// 
			// txtDim
			// 
			this.txtDim.Location = new System.Drawing.Point(112, 16);
			this.txtDim.Name = "txtDim";
			this.txtDim.Size = new System.Drawing.Size(40, 20);
			this.txtDim.TabIndex = 0;
			this.txtDim.Text = "";
			// 
			// btnGenerate
			// 
			this.btnGenerate.Location = new System.Drawing.Point(160, 16);
			this.btnGenerate.Name = "btnGenerate";
			this.btnGenerate.Size = new System.Drawing.Size(64, 24);
			this.btnGenerate.TabIndex = 1;
			this.btnGenerate.Text = "Generate";
			this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
			// 
			// lblDim
			// 
			this.lblDim.Location = new System.Drawing.Point(8, 16);
			this.lblDim.Name = "lblDim";
			this.lblDim.Size = new System.Drawing.Size(96, 16);
			this.lblDim.TabIndex = 2;
			this.lblDim.Text = "Matrix Dimension";
			// 
			// dgMatrix
			// 
			this.dgMatrix.DataMember = "";
			this.dgMatrix.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgMatrix.Location = new System.Drawing.Point(8, 48);
			this.dgMatrix.Name = "dgMatrix";
			this.dgMatrix.Size = new System.Drawing.Size(296, 208);
			this.dgMatrix.TabIndex = 3;
			this.dgMatrix.Visible = false;
			// 
			// btnWriteXml
			// 
			this.btnWriteXml.Location = new System.Drawing.Point(232, 16);
			this.btnWriteXml.Name = "btnWriteXml";
			this.btnWriteXml.Size = new System.Drawing.Size(72, 24);
			this.btnWriteXml.TabIndex = 4;
			this.btnWriteXml.Text = "Write XML";
			this.btnWriteXml.Click += new System.EventHandler(this.btnWriteXml_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 262);
			this.Controls.Add(this.btnWriteXml);
			this.Controls.Add(this.dgMatrix);
			this.Controls.Add(this.lblDim);
			this.Controls.Add(this.btnGenerate);
			this.Controls.Add(this.txtDim);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.dgMatrix)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void btnGenerate_Click(object sender, System.EventArgs e)
		{
			int iMatrixDim;
			if(txtDim.Text.Length == 0 || !int.TryParse(txtDim.Text, out iMatrixDim))
				MessageBox.Show("Please enter an odd numner for dimension.");
			else 
			{
				// Rejects even numbers, zero and negative numbers. In C#, -3 % 2 is -1, so only
				// positive odd numbers pass.
				if((iMatrixDim%2) != 1) 
				{
					MessageBox.Show("Dimenbsion must be odd.");
				}
				else
				{
					//Construct our data table						
					dtMatrix = new DataTable("MagicMatrix");
					
					DataColumn dCol;
					for(int i = 0; i<iMatrixDim; i++)
					{
						dCol = new DataColumn();
						dCol.DataType = System.Type.GetType("System.String");
						dCol.ColumnName = "column" + i.ToString();
						dtMatrix.Columns.Add(dCol);
					}

					int[,] magicMatrix = ConstructMagicMatrix(iMatrixDim);
					
					//Fill the data table
					for(int i = 0; i<iMatrixDim; i++) 
					{
						DataRow dr = dtMatrix.NewRow();
						for(int j = 0; j<iMatrixDim; j++) 
							dr[j] = magicMatrix[i,j].ToString();
						dtMatrix.Rows.Add(dr);
					}
					dgMatrix.DataSource = dtMatrix;
					dgMatrix.Visible = true;
				}
			}	
		}

		/// <summary>
		/// Construct the magic matrix using the dimensions
		/// </summary>
		/// <param name="iDim">Dimension of the matrix</param>
		/// <returns>The 2 dimentional integer array containing the magic matrix</returns>
		private int[,] ConstructMagicMatrix(int iDim) 
		{
			int i, j;
			int[,] magicMatrix = new int[iDim,iDim];
			bool[,] isFilled = new bool[iDim,iDim];
			
			for(i = 0; i<iDim; i++) 
			{
				for(j = 0; j<iDim; j++)
					isFilled[i,j] = false;
			}

			// Puts 1 in the middle of the top row, then each next value one row up and one column
			// right, wrapping at the edges. For 3: 1 goes to (0,1), 2 to (2,2) and 3 to (1,0).
			// Then (0,1) is already taken, so 4 goes to (2,0).
			int iVal = 1;
			j = iDim/2;
			i = 0;
			while(true) 
			{
				// i-- can reach -1 and j++ can reach iDim, so both are wrapped before use.
				if(i<0) 
					i = i + iDim;
				j = j%iDim;
				fillCell(ref i, ref j, magicMatrix, isFilled, iVal++);					
				isFilled[i,j] = true;												
				// Stops once all iDim*iDim cells hold a value. The whole grid is scanned again
				// after each placement.
				if(isAllFilled(isFilled))
					return magicMatrix;					
				else 
				{
					i--;												
					j++;
				}
			}
		}//ConstructMagicMatrix

		private void fillCell(ref int i, ref int j, int[,] magicMatrix, bool[,] isFilled, int iVal) 
		{
			// From the blocked up-right cell, row+2 and column-1 lands directly below the
			// previously placed value. i and j are passed by ref so the caller marks the cell that
			// was actually used.
			if(isFilled[i,j]) 
			{
				i = i + 2;												
				j = j - 1;
				// The grid is square, so its side is the square root of the cell count: 25 cells
				// gives 5.
				int iDim = Convert.ToInt32(Math.Sqrt(isFilled.Length));
				i = i%iDim;
				if(j<0) 
					j = j + iDim;
				if(i<0)
					i = i + iDim;
				j = j%iDim;
				fillCell(ref i, ref j, magicMatrix, isFilled, iVal);
			}
			else
				magicMatrix[i,j] = iVal;
			return;
		}//fillCell()

		private bool isAllFilled(bool[,] isFilled) 
		{
			bool isAllFilled = true;
			int iDim = Convert.ToInt32(Math.Sqrt(isFilled.Length));
			for(int i = 0; i<iDim; i++) 
			{
				for(int j = 0; j<iDim; j++) 
				{
					if(!isFilled[i,j])
						isAllFilled = false;
				}
			}
			return isAllFilled;
		}//isAllFilled()
		
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Null means no matrix has been generated yet, which btnWriteXml_Click checks.
			dtMatrix = null;
		}

		private void btnWriteXml_Click(object sender, System.EventArgs e)
		{
			string sLabel = "";
			if(dtMatrix != null) 
			{		
				if(saveFileDialog1.ShowDialog() != DialogResult.OK)
					return;
				//create a dataset using the datatable
				DataSet ds = new DataSet("magicMatrix");
				ds.Tables.Add(dtMatrix);
				try
				{
					ds.WriteXml(saveFileDialog1.FileName);
					sLabel = "Saved successfully.";
				}
				catch(Exception ex)
				{
					sLabel = "The XML file could not be written: " + ex.Message;
				}
				// A DataTable can belong to only one DataSet, so it is detached here. Otherwise
				// the next save would fail when adding it to a new DataSet.
				ds.Tables.Remove(dtMatrix);
				ds.Dispose();
			}
			else
				sLabel = "First you must generate the datatable in order to write the XML file.";
			
			MessageBox.Show(sLabel);	
		}

		public static void threadProc()
		{
			while(true)
				Application.DoEvents();
		}
	}
}
