using System.Collections.Generic;
using ValnoVo.Configuration;
using ValnoVo.Configuration.Data;
using ValnoVo.Data;
using Xunit;

namespace ValnoVo.CreatorTests
{
	/// <summary>
	/// The rules under the Creator's data pages: the connection strings the ODBC and Access pages
	/// build, what they keep for the next wizard (never the password), and how a source's
	/// connection string picks its page.
	/// </summary>
	[Collection("Creator")]
	public class CreatorRuleTests
	{
		private static void Fill(ConnectionControlBase control, string source, string user, string password)
		{
			((System.Windows.Forms.TextBox)CreatorHost.Field(control, "m_textSource").GetValue(control)).Text = source;
			((System.Windows.Forms.TextBox)CreatorHost.Field(control, "m_textUser").GetValue(control)).Text = user;
			((System.Windows.Forms.TextBox)CreatorHost.Field(control, "m_textPassword").GetValue(control)).Text = password;
		}

		[Fact]
		public void AnOdbcDsnWithASignInBecomesAnOdbcConnectionString()
		{
			using (OdbcConnectionControl control = new OdbcConnectionControl(null))
			{
				Fill(control, "valnovo", "reader", "pw;x");
				SqlDataSource source = new SqlDataSource();
				Dictionary<string, string> kept = new Dictionary<string, string>();
				((ISqlConfig)control).Apply(source, kept);

				Assert.True(OdbcConnectionControl.IsODBC(source.ConnectionString));
				System.Data.Odbc.OdbcConnectionStringBuilder built =
					new System.Data.Odbc.OdbcConnectionStringBuilder(source.ConnectionString.Substring("ODBC;".Length));
				Assert.Equal("valnovo", built.Dsn);
				// the sign-in stays out of the saved string: the password is saved protected
				Assert.False(built.ContainsKey("UID") || built.ContainsKey("PWD"));
				Assert.Equal("reader", source.User);
				Assert.Equal("pw;x", source.Password);
				Assert.Null(source.Server);

				Assert.Equal("ODBC", kept["SqlProvider"]);
				Assert.Equal("valnovo", kept["ODBCSource"]);
				Assert.Equal("reader", kept["ODBCUser"]);
				Assert.DoesNotContain("pw;x", kept.Values);
			}
		}

		[Fact]
		public void AnOdbcDriverStringIsKeptAsWrittenAndReadBackWithoutTheSignIn()
		{
			using (OdbcConnectionControl control = new OdbcConnectionControl(null))
			{
				Fill(control, "Driver={PostgreSQL Unicode};Server=localhost;Database=sales", "", "");
				SqlDataSource source = new SqlDataSource();
				((ISqlConfig)control).Apply(source, new Dictionary<string, string>());
				Assert.DoesNotContain("UID", source.ConnectionString);

				source.ConnectionString = source.ConnectionString + ";UID=a;PWD=b";
				using (OdbcConnectionControl again = new OdbcConnectionControl(null))
				{
					again.Attach(source);
					string shown = ((ISqlConfig)again).Editor.Text;
					Assert.Contains("server=localhost", shown.ToLowerInvariant());
					Assert.DoesNotContain("pwd", shown.ToLowerInvariant());
				}
			}
		}

		[Fact]
		public void AnAccessFileIsOpenedThroughJet()
		{
			using (AccessConnectionControl control = new AccessConnectionControl(null))
			{
				Fill(control, "/data/sales.mdb", "", "");
				SqlDataSource source = new SqlDataSource();
				((ISqlConfig)control).Apply(source, new Dictionary<string, string>());
				Assert.True(AccessConnectionControl.IsAccess(source.ConnectionString));
				Assert.False(OdbcConnectionControl.IsODBC(source.ConnectionString));
				Assert.Contains("/data/sales.mdb", source.ConnectionString);
			}
		}

		[Theory]
		[InlineData("7", typeof(int), 7)]
		[InlineData("", typeof(int), 0)]
		[InlineData("", typeof(bool), false)]
		[InlineData("", typeof(string), "")]
		[InlineData("EU", typeof(string), "EU")]
		public void AWebServiceParameterTypedOnThePageTakesTheParametersType(string typed, System.Type type, object expected)
		{
			Assert.Equal(expected, WebServiceSource.ConvertArgument(typed, type));
		}

		[Fact]
		public void AWebServiceMethodWithManyParametersIsPagedInColumnsThePagerCounts()
		{
			using (WebServiceSourceControl page = new WebServiceSourceControl())
			{
				System.Windows.Forms.Control[] labels = new System.Windows.Forms.Control[30];
				System.Windows.Forms.Control[] inputs = new System.Windows.Forms.Control[30];
				for (int i = 0; i < labels.Length; i++)
				{
					labels[i] = new System.Windows.Forms.Label();
					inputs[i] = new System.Windows.Forms.TextBox();
				}
				CreatorHost.Field(page, "labels").SetValue(page, labels);
				CreatorHost.Field(page, "inputs").SetValue(page, inputs);
				CreatorHost.Field(page, "paramMinSizes").SetValue(page, new int[30]);
				CreatorHost.Call(page, "RepaginateParams");

				// rows per column, and the columns that keep 180 pixels of the group box
				int rows = System.Linq.Enumerable.Count(labels, l => l.Left == labels[0].Left);
				int width = ((System.Windows.Forms.Control)CreatorHost.Field(page, "m_groupParams").GetValue(page)).Width;
				int shown = System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(
					System.Linq.Enumerable.Select(labels, l => l.Left)), left => left + 180 <= width);
				Assert.InRange(rows * shown, 2, 29);
				Assert.Equal(string.Format("1-{0} out of 30", rows * shown),
					((System.Windows.Forms.Label)CreatorHost.Field(page, "m_labelPageParams").GetValue(page)).Text);
			}
		}

		[Fact]
		public void TheWizardsChoicesAreKeptWhereThePagesReadThem()
		{
			using (CreatorHost.KeepUserSettings(Settings.DataSettingsName))
			{
				GadgetSelection selection = new GadgetSelection(new GlobalInfo());
				GadgetHelper.SetSetting(selection.PreferenceCollection, "WebServiceWSDL", "http://127.0.0.1:1/ws?wsdl");
				selection.DataSource = new WebServiceSource();
				selection.SaveSettings();
				Assert.Equal("http://127.0.0.1:1/ws?wsdl", AppHelpers.ReadUserSetting("WebServiceWSDL", null, Settings.DataSettingsName));
				Assert.Equal(typeof(WebServiceSource).FullName, AppHelpers.ReadUserSetting("Provider", null, Settings.DataSettingsName));
			}
		}
	}
}
