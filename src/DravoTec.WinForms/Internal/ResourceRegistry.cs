/*
 * Decides whether a licensed type may be created and reads license public keys from a shared
 * resource set. GetLicense uses a saved runtime key if there is one. Otherwise it asks the
 * provider for a key, falling back to one bound to the public key token of the code that called
 * the type's constructor. Signed license text is a header, CRLF and signature, split by
 * SafeToExtractHeader and checked against an XML key from GetResourceString. Lookups return null
 * until SetResourceSet has run.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;

namespace DravoTec.WinForms.Internal {
  internal struct ResourceRegistry {
    static ResourceSet resmgr = null;
    internal static bool UseJavaLicense;


    /// <summary>
    /// Formats the token as lowercase hex, two digits per byte; for example, bytes 0x0A 0xFF give
    /// "0aff".
    /// </summary>
    internal static string GetPublicKeyToken(Assembly assembly) {
      try {
        if (assembly == null) {
          return null;
        } else {
          byte[] bytes = assembly.GetName().GetPublicKeyToken();
          if (bytes == null) {
            return null;
          }
          StringBuilder sb = new StringBuilder(bytes.Length);
          for (int i = 0; i < bytes.Length; ++i) {
            sb.Append(bytes[i].ToString("x2", CultureInfo.InvariantCulture));
          }
          return sb.ToString();
        }
      }
      catch (System.Security.SecurityException) {
        // GetPublicKeyToken may fail under partial trust.
        // Use a workaround to retrieve the public key token.
        string fullName = assembly.FullName;
        // Falls back to parsing the display name: "..., PublicKeyToken=null" yields the string
        // "null", not a null reference.
        int index = fullName.IndexOf("PublicKeyToken=");
        if (index == -1) {
          return null;
        }
        index += "PublicKeyToken=".Length;
        int index2 = fullName.IndexOf(',', index);
        if (index2 == -1) {
          index2 = fullName.Length;
        }
        return fullName.Substring(index, index2 - index);
      }
    }
    /// <summary>
    /// Finds the first stack frame that is a constructor of type and skips the frames from that
    /// type's assembly. It then returns the token of the next frame whose token passes match. With
    /// match null, a frame without a token ends the search with null.
    /// </summary>
    internal static string GetCallerLicenseKey(Type type, string match) {
      StackTrace st;
      int i;

      st = new StackTrace();
      i = 0;
      while (i < st.FrameCount) {
        MethodBase mb = st.GetFrame(i).GetMethod();
        if (mb.DeclaringType.Equals(type) == false || mb.IsConstructor == false) {
          ++i;
          continue;
        }
        Assembly asm = mb.DeclaringType.Assembly;
        for (++i; i < st.FrameCount; ++i) {
          if (st.GetFrame(i).GetMethod().DeclaringType.Assembly != asm)
            break;
        }
        for (; i < st.FrameCount; ++i) {
          Assembly asm2 = st.GetFrame(i).GetMethod().DeclaringType.Assembly;
          string Result = GetPublicKeyToken(asm2);
          if (Result == null) {
            if (match == null)
              return null;
            continue;
          }
          if (match == null || Result == match)
            return Result;
        }
        return null;
      }
      return null;
    }
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2209:AssembliesShouldDeclareMinimumSecurity")]
    public static LicenseChecker GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions, LicenseProvider licenseProvider) {
      bool designTime;
      bool isRunTime = false;
      LicenseUsageMode usageMode;
      usageMode = LicenseUsageMode.Runtime;
      if (context != null) {
        usageMode = context.UsageMode;
      }

      designTime = usageMode == LicenseUsageMode.Designtime;
      string license = null;
      // A saved key is read only outside design time and only when an entry assembly exists.
      // Without one, control takes the provider path, and isRunTime records whether the mode
      // really was runtime.
      if (!designTime && context != null && Assembly.GetEntryAssembly() != null) {
        license = context.GetSavedLicenseKey(type, null);
      }
      if (license == null) {
        isRunTime = usageMode == LicenseUsageMode.Runtime;
        designTime = true;
      }
      if (!designTime) {
        return new LicenseChecker(type, license, false, default(LicenseFlags));
      }

      LicenseFlags reason = default(LicenseFlags);
      ILicenseKeyProvider provider = (ILicenseKeyProvider) licenseProvider;
      license = provider.a(type, null, ref reason);
      string caller = null;
      if (license == null && isRunTime) {
        caller = GetCallerLicenseKey(type, null);
        if (caller != null) {
          license = provider.a(type, caller, ref reason);
        }
      }

      LicenseChecker licenseInstance = null;
      if (license != null) {
        licenseInstance = new LicenseChecker(type, license, designTime, default(LicenseFlags));
        if (caller != null) {
          // A license found through the caller's token must contain "caller=<token>" in Extra. If
          // it does, the license gets flag y and its key is cleared; if not, null is returned.
          if (((ILicense)licenseInstance).Extra == null || ((ILicense)licenseInstance).Extra.IndexOf("caller=" + caller) == -1) {
            return null;
          }
          licenseInstance.SetStateFlags(licenseInstance.GetStateFlags() | LicenseFlags.y);
          licenseInstance.ClearKey();
          return licenseInstance;
        }
        // A license that names a caller is refused when it was found without one.
        if (((ILicense)licenseInstance).Extra != null && ((ILicense)licenseInstance).Extra.IndexOf("caller=") != -1) {
          return null;
        }
        // At runtime, a license with flag t is dropped when the caller search with an empty match
        // returns null.
        if (usageMode == LicenseUsageMode.Runtime && (licenseInstance.GetStateFlags() & LicenseFlags.t) != 0 && GetCallerLicenseKey(type, "") == null) {
          licenseInstance = null;
        }
        // At design time the key is saved into the context, so a later runtime call can read it
        // back.
        if (context != null && usageMode == LicenseUsageMode.Designtime) {
          context.SetSavedLicenseKey(type, license);
        }
        if (licenseInstance != null) {
          return licenseInstance;
        }
      }

      if (!allowExceptions) {
        return null;
      }
      // Any mode other than design time is reported as "Run Time", for example "Couldn't get Run
      // Time license for 'A.B'".
      string[] errS = new string[5] {
              "Couldn't get ",
              (usageMode == LicenseUsageMode.Designtime ? "Design Time" : "Run Time"),
              " license for '",
              type.FullName,
              "'"
          };
      throw new LicenseException(type, instance, string.Concat(errS));
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static void SetResourceSet(ResourceSet newSet) {
      resmgr = newSet;
    }

    public static object GetResourceObject(string key) {
      if (resmgr == null) {
        return null;
      } else {
        object retObj = resmgr.GetObject(key);
        return retObj;
      }
    }

    /// <summary>
    /// With no type, name is the key. A single ProviderNameAttribute gives Namespace.Provider.name;
    /// otherwise the key is FullName.name, so type A.B and name "License.xml" give
    /// "A.B.License.xml".
    /// </summary>
    public static string GetResourceString(Type type, string name) {
      string lpName;
      if (type == null) {
        lpName = name;
      } else {
        ProviderNameAttribute attr;

        object[] attrs = type.GetCustomAttributes(typeof(ProviderNameAttribute), true);
        if (attrs == null || attrs.Length != 1) {
          lpName = type.FullName + "." + name;
        } else {
          attr = (ProviderNameAttribute) attrs[0];
          lpName = type.Namespace + "." + attr.GetProviderName() + "." + name;
        }
      }
      return (string) GetResourceObject(lpName);
    }
    static bool VerifyBytes(string key, string str, string sig, ref LicenseFlags r) {
      ExtensionKind d = new ExtensionKind(key, 0);
      bool b = d.VerifySignature(str, sig, ref r);
      d.Dispose();
      return b;
    }
    internal static bool VerifyStream(string key, string str, out string hdr, ref LicenseFlags r) {
      string txt;
      SafeToExtractHeader(str, out hdr, out txt);
      return VerifyBytes(key, hdr, txt, ref r);
    }
    /// <summary>
    /// Fails with af when str has no CRLF. The type's key is tried first. Only an ak mismatch moves
    /// on to the alternate key, with r reset and envOk set to true.
    /// </summary>
    internal static bool AttemptValidation(Type type, string str, out string str2, out bool envOk, ref LicenseFlags r) {
      bool result;
      string txt;
      envOk = false;
      SafeToExtractHeader(str, out str2, out txt);
      if (txt == null) {
        r = LicenseFlags.af;
        return false;
      }
      result = VerifyBytes(GetResourceString(type,
        UseJavaLicense ? "LicenseJava.xml" : "License.xml"), str2, txt, ref r);
      if (result || r != LicenseFlags.ak) {
        return result;
      }

      r = default(LicenseFlags);
      envOk = true;
      result = VerifyBytes(GetResourceString(null, "SysaVo.AlternateLicense.xml"), str2, txt, ref r);
      return result;
    }
    /// <summary>
    /// Splits at the first CRLF, so "AQID\r\nSIG" gives "AQID" and "SIG". Without a CRLF the whole
    /// string is the header and txt is null.
    /// </summary>
    static void SafeToExtractHeader(string str, out string str2, out string txt) {
      int ix;
      ix = str.IndexOf("\r\n");
      if (ix >= 0) {
        str2 = str.Substring(0, ix);
        txt = str.Substring(ix + 2);
      } else {
        str2 = str;
        txt = null;
      }
    }
  }
}
