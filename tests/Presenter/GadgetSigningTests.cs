using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using CAPICOM;
using Xunit;

namespace ValnoVo.PresenterTests
{
	/// <summary>
	/// Gadget files signed through the CAPICOM stand-in (stubs/CAPICOM): a signed file verifies,
	/// a changed one is refused. The test certificate is made here with openssl.
	/// </summary>
	[Collection("Presenter")]
	public class GadgetSigningTests
	{
		private static X509Certificate2 MakeCertificate(string folder)
		{
			string key = Path.Combine(folder, "key.pem"), cert = Path.Combine(folder, "cert.pem"), pfx = Path.Combine(folder, "cert.pfx");
			OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout \"" + key + "\" -out \"" + cert + "\" -subj \"/CN=Gadget Publisher\" -days 2");
			// Mono reads PKCS#12 files with the older (3DES, SHA-1) protection.
			OpenSsl("pkcs12 -export -out \"" + pfx + "\" -inkey \"" + key + "\" -in \"" + cert + "\" -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
			return new X509Certificate2(pfx, "test", X509KeyStorageFlags.Exportable);
		}

		private static void OpenSsl(string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo("openssl", arguments);
			start.UseShellExecute = false;
			start.RedirectStandardError = true;
			using (Process process = Process.Start(start))
			{
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, "openssl " + arguments + ": " + error);
			}
		}

		[Fact]
		public void ASignedGadgetFileVerifiesAndAChangedOneIsRefused()
		{
			string folder = Path.Combine(Path.GetTempPath(), "vv-sign-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			X509Certificate2 certificate = MakeCertificate(folder);
			string group = "s" + Guid.NewGuid().ToString("N").Substring(0, 8);
			PresenterHost.Run("Out-Chart -Group " + group + " -Gallery Bar", "a", 1, "b", 2);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null));

			string file = Path.Combine(folder, "signed" + Settings.GadgetExtension);
			PresenterHost.OnUi(() =>
			{
				AppHelpers.SignAndSaveXml(PresenterHost.FindGroup(group).GetGlobalInfo(), new CertificateClass(certificate), file);
				return true;
			});

			object signer;
			string subject;
			// Signed by a publisher whose root is not trusted here: the signature holds, the
			// publisher is unknown.
			Assert.Equal(SignatureStatus.Unknown, AppHelpers.VerifySignature(file, out signer, out subject));

			string changed = Path.Combine(folder, "changed" + Settings.GadgetExtension);
			File.WriteAllText(changed, File.ReadAllText(file).Replace("<Group>" + group + "</Group>", "<Group>other</Group>"));
			Assert.NotEqual(File.ReadAllText(file), File.ReadAllText(changed));
			Assert.Equal(SignatureStatus.Invalid, AppHelpers.VerifySignature(changed, out signer, out subject));

			string plain = Path.Combine(folder, "plain" + Settings.GadgetExtension);
			PresenterHost.OnUi(() => { PresenterHost.FindGroup(group).GetGlobalInfo().SavePGF(plain); return true; });
			Assert.Equal(SignatureStatus.Unsigned, AppHelpers.VerifySignature(plain, out signer, out subject));
			Directory.Delete(folder, true);
		}
	
		/// <summary>
		/// Opens the file as a double-click hands it to the presenter and answers the trust error,
		/// if one shows, with Review or Close (from a thread of the test); returns the error text
		/// and whether Review was offered.
		/// </summary>
		private static string OpenAndAnswer(string file, bool review, out bool reviewOffered)
		{
			string shown = null;
			bool offered = false;
			System.Threading.Thread answer = new System.Threading.Thread(() =>
			{
				for (int i = 0; i < 100 && shown == null; i++)
				{
					System.Threading.Thread.Sleep(100);
					TrustErrorForm form = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<TrustErrorForm>(System.Windows.Forms.Application.OpenForms));
					if (form != null)
						form.Invoke((Action)(() =>
						{
							System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
							shown = ((System.Windows.Forms.Label)typeof(TrustErrorForm).GetField("m_labelError", flags).GetValue(form)).Text;
							System.Windows.Forms.Button reviewButton = (System.Windows.Forms.Button)typeof(TrustErrorForm).GetField("m_btnReview", flags).GetValue(form);
							offered = reviewButton.Visible;
							if (review && offered)
								reviewButton.PerformClick();
							else
								((System.Windows.Forms.Button)typeof(TrustErrorForm).GetField("m_btnClose", flags).GetValue(form)).PerformClick();
						}));
				}
			});
			answer.IsBackground = true;
			answer.Start();
			Assert.Equal(string.Empty, PresenterHost.Send(file));
			answer.Join(review ? 1000 : 10000);
			reviewOffered = offered;
			return shown;
		}

		/// <summary>A gadget file of a new gadget, saved plain, signed, or signed and then changed.</summary>
		private static string SaveGadget(string folder, string kind, X509Certificate2 certificate, out string group)
		{
			string g = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
			PresenterHost.Run("Out-Chart -Group " + g + " -Gallery Bar", "a", 1, "b", 2);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(g) != null));
			string file = Path.Combine(folder, kind + Settings.GadgetExtension);
			PresenterHost.OnUi(() =>
			{
				ChartForm form = PresenterHost.FindGroup(g);
				if (kind == "plain")
					form.GetGlobalInfo().SavePGF(file);
				else
					AppHelpers.SignAndSaveXml(form.GetGlobalInfo(), new CertificateClass(certificate), file);
				form.Close();
				return true;
			});
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(g) == null));
			if (kind == "changed")
				File.WriteAllText(file, File.ReadAllText(file).Replace("<GALLERY>Bar</GALLERY>", "<GALLERY>Lines</GALLERY>"));
			group = g;
			return file;
		}

		[Theory]
		[InlineData("plain", true, true)]
		[InlineData("plain", false, false)]
		[InlineData("signed", false, false)]
		[InlineData("changed", true, false)]
		public void UnderAllSignedAnUntrustedGadgetFileShowsTheTrustErrorAndTheAnswerDecides(string kind, bool review, bool opens)
		{
			string folder = Path.Combine(Path.GetTempPath(), "vv-trust-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string group;
			string file = SaveGadget(folder, kind, kind == "plain" ? null : MakeCertificate(folder), out group);
			// the policy as the code reads it (no ExecutionPolicy value in the registry here)
			Assert.Equal(ExecutionPolicy.AllSigned, Settings.ExecutionPolicy);
			if (kind == "changed")
				Assert.Equal(SignatureStatus.Invalid, AppHelpers.VerifySignature(file, out object signer, out string subject));

			bool reviewOffered;
			string shown = OpenAndAnswer(file, review, out reviewOffered);
			Assert.Equal(kind == "plain" ? Resources.TrustError_NoSignature : kind == "signed" ? Resources.TrustError_UnknownPublisher : Resources.TrustError_Tampered, shown);
			// a changed file is refused whatever the answer
			Assert.Equal(kind != "changed", reviewOffered);
			if (opens)
			{
				Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "the reviewed file did not open");
				// opened for review: its data sources do not run
				Assert.False(PresenterHost.OnUi(() => PresenterHost.FindGroup(group).GetGlobalInfo().UseData));
				PresenterHost.OnUi(() => { PresenterHost.FindGroup(group).Close(); return true; });
			}
			else
			{
				System.Threading.Thread.Sleep(500);
				Assert.Null(PresenterHost.OnUi(() => PresenterHost.FindGroup(group)));
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void AGadgetFileSignedByATrustedPublisherOpensWithoutTheTrustError()
		{
			string folder = Path.Combine(Path.GetTempPath(), "vv-trust-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			X509Certificate2 certificate = MakeCertificate(folder);
			string group;
			string file = SaveGadget(folder, "signed", certificate, out group);
			// The user trusts the publisher: its (self-signed) certificate in the user's Root and
			// TrustedPublisher stores.
			X509Certificate2 publicPart = new X509Certificate2(certificate.Export(X509ContentType.Cert));
			StoreName[] stores = { StoreName.Root, StoreName.TrustedPublisher };
			foreach (StoreName name in stores)
			{
				X509Store store = new X509Store(name, StoreLocation.CurrentUser);
				store.Open(OpenFlags.ReadWrite);
				store.Add(publicPart);
				store.Close();
			}
			try
			{
				object signer;
				string subject;
				Assert.Equal(SignatureStatus.Trusted, AppHelpers.VerifySignature(file, out signer, out subject));
				Assert.Equal("Gadget Publisher", subject);
				bool reviewOffered;
				Assert.Null(OpenAndAnswer(file, false, out reviewOffered));
				Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "the trusted file did not open");
				Assert.True(PresenterHost.OnUi(() => PresenterHost.FindGroup(group).GetGlobalInfo().UseData));
				PresenterHost.OnUi(() => { PresenterHost.FindGroup(group).Close(); return true; });
			}
			finally
			{
				foreach (StoreName name in stores)
				{
					X509Store store = new X509Store(name, StoreLocation.CurrentUser);
					store.Open(OpenFlags.ReadWrite);
					store.Remove(publicPart);
					store.Close();
				}
				Directory.Delete(folder, true);
			}
		}
}
}
