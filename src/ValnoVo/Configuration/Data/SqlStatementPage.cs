/*
 * Final wizard page, where the SQL statement is entered. Finish is enabled only while the
 * statement box is non-empty. GetNext writes the statement into the data source that the previous
 * page stored, then runs GetData as a test. A failure shows the exception message and keeps the
 * wizard on this page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// Wizard page for entering the SQL statement.
	/// </summary>
	internal class SqlStatementPage : PropertyPage
	{
		private SqlStatementControl m_controlSQLStatement;

		public override string HeaderTitle
		{
			get { return Resources.Database_Sql_Title; }
		}
		public override string HeaderSubtitle
		{
			get { return Resources.Database_Sql_Text; }
		}
		public override Control BuildContent()
		{
			m_controlSQLStatement = new SqlStatementControl( PropertySheet );
			return m_controlSQLStatement;
		}

		public override void Buttons( out PSWIZB visibleButtons, out PSWIZB enabledButtons )
		{
			visibleButtons = PSWIZB.Back | PSWIZB.Finish;
			enabledButtons = PSWIZB.Back;
			if ( m_controlSQLStatement.HasStatement() )
			{
				enabledButtons |= PSWIZB.Finish;
			}
		}
		
		public override Size Size
		{
			get { return new Size(500, 324); }
		}

		public override int GetNext()
		{
			GadgetSelection data = (GadgetSelection)PropertySheet.ReturnValue;
			// The cast assumes the previous page stored a SqlDataSource. The statement is applied
			// before the test, so it stays on the source even when the query fails.
			SqlDataSource sqlDataSource = (SqlDataSource)data.DataSource;
			m_controlSQLStatement.ApplyToDataSource( sqlDataSource );

			// Test the statement 
			try 
			{
				((IDataSource)sqlDataSource).GetData( null );
			} 
			catch (Exception e ) 
			{
				MessageBox.Show( e.Message , Resources.SqlError );
				return 0;
			}
			return 1;
		} 

	}
}
