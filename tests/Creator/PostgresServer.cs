using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ValnoVo.CreatorTests
{
	/// <summary>
	/// A PostgreSQL server on loopback for the ODBC data-source tests, holding the database "sales"
	/// with the table regions(name, amount). The server of VALNOVO_PG_PORT is used when that is set
	/// (.ci/run starts one); otherwise one is started here in a temporary cluster (as the postgres
	/// user when the tests run as root) and stopped when the tests end. Needs Debian's postgresql,
	/// unixodbc and odbc-postgresql ("PostgreSQL Unicode" driver).
	/// </summary>
	internal static class PostgresServer
	{
		private static readonly object sync = new object();
		private static int port;
		private static string dataDir;

		internal const string Database = "sales";
		internal const string User = "reader";
		internal const string Password = "pw;x";

		internal static int Port
		{
			get
			{
				lock (sync)
				{
					if (port == 0)
						Start();
					return port;
				}
			}
		}

		/// <summary>The driver part of the ODBC connection string (without "ODBC;").</summary>
		internal static string DriverString
		{
			get { return "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=" + Port + ";Database=" + Database; }
		}

		private static void Start()
		{
			string fixedPort = Environment.GetEnvironmentVariable("VALNOVO_PG_PORT");
			if (!string.IsNullOrEmpty(fixedPort))
			{
				port = int.Parse(fixedPort);
				Psql("postgres", "select 1");
				Seed();
				return;
			}
			string bin = Directory.GetDirectories("/usr/lib/postgresql").OrderBy(d => d).Last() + "/bin/";
			dataDir = Path.Combine(Path.GetTempPath(), "valnovo-pg-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataDir);
			port = 56000 + new Random().Next(3000);
			AsServerUser("chown postgres " + dataDir, true);
			AsServerUser(bin + "initdb -D " + dataDir + "/data -A trust -U postgres", false);
			AsServerUser(bin + "pg_ctl -D " + dataDir + "/data -w -l " + dataDir + "/log -o \"-p " + port
				+ " -k " + dataDir + " -c listen_addresses=127.0.0.1\" start", false);
			EventHandler stop = delegate
			{
				lock (sync)
				{
					if (dataDir == null)
						return;
					AsServerUser(bin + "pg_ctl -D " + dataDir + "/data -m immediate stop", false);
					AsServerUser("rm -rf " + dataDir, true);
					dataDir = null;
				}
			};
			// The test runner unloads the tests' domain before the process ends.
			AppDomain.CurrentDomain.DomainUnload += stop;
			AppDomain.CurrentDomain.ProcessExit += stop;
			Seed();
		}

		private static void Seed()
		{
			Psql("postgres", "drop database if exists " + Database);
			Psql("postgres", "create database " + Database);
			Psql(Database, "create table regions(name text, amount int); insert into regions values ('North', 12), ('South', 7), ('East', 9);");
			Psql(Database, "do $$ begin if not exists (select from pg_roles where rolname = '" + User + "') then create role " + User
				+ " login password '" + Password + "'; end if; end $$; grant select on regions to " + User + ";");
		}

		private static void Psql(string database, string sql)
		{
			Run("psql", "-h 127.0.0.1 -p " + port + " -U postgres -d " + database + " -v ON_ERROR_STOP=1 -c \"" + sql.Replace("\"", "\\\"").Replace("$", "\\$") + "\"");
		}

		private static void AsServerUser(string command, bool rootOnly)
		{
			bool root = Environment.UserName == "root";
			if (rootOnly && !root)
				return;
			if (root && !rootOnly)
				Run("su", "postgres -c '" + command.Replace("'", "'\\''") + "'");
			else
				Run("sh", "-c '" + command.Replace("'", "'\\''") + "'");
		}

		private static void Run(string file, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new InvalidOperationException(file + " " + arguments + ": " + output);
			}
		}
	}
}
