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
	}
}
