using System;
using System.Reflection;
using DravoTec.Designer.Gauge.Services;
using DravoTec.WinForms.Gauge;
using Xunit;

namespace DravoTec.Designer.Gauge.Tests
{
	/// <summary>
	/// The rules of the designer's reflective proxies: a part leads to its gauge's services, each
	/// member is forwarded by name (out parameters come back), a member the served object lacks
	/// fails with "Binding", and what the served object throws comes wrapped.
	/// </summary>
	[Collection("Gauge designer")]
	public class ProxyForwardingTests
	{
		private static object GetService(object instance, string contract)
		{
			return GaugeDesignHost.GetGaugeService(instance, contract);
		}

		private static object Invoke(object proxy, string contract, string method, object[] args)
		{
			return GaugeDesignHost.InvokeContract(proxy, contract, method, args);
		}

		[Fact]
		public void APartReachesItsGaugesServicesAndMembersForwardByName()
		{
			RadialGauge gauge = new RadialGauge();
			RadialScale scale = gauge.MainScale;
			Needle needle = (Needle)scale.Indicators[0];
			object core = GetService(needle, "IGaugeCoreService");
			Assert.NotNull(core);

			typeof(DesignerServiceProvider).Assembly.GetType("DravoTec.Designer.Gauge.Services.IGaugeCoreService").GetProperty("MainValue").SetValue(core, 12.5, null);
			Assert.Equal(12.5, gauge.MainValue);

			object[] args = new object[] { needle, -1, -1 };
			Invoke(core, "IGaugeCoreService", "GetIndicatorIndex", args);
			Assert.Equal(0, args[1]);
			Assert.Equal(0, args[2]);
		}

		[Fact]
		public void AContractWithoutAProxyOrAGaugeServiceGivesNull()
		{
			RadialGauge gauge = new RadialGauge();
			Assert.Null(GetService(gauge, "IDrawingTraceService"));
			Assert.Null(GetService(new object(), "IBaseGaugeCoreService"));
		}

		[Fact]
		public void AMemberTheServedObjectLacksFailsWithBinding()
		{
			FakeGauge gauge = new FakeGauge();
			object titles = GetService(gauge, "IGaugeTitleService");
			Assert.Equal(7, Invoke(titles, "IGaugeTitleService", "AddNewTitle", new object[0]));
			Exception missing = Assert.ThrowsAny<Exception>(() => Invoke(titles, "IGaugeTitleService", "GetTitle", new object[] { 0 }));
			Assert.Equal("Binding", missing.Message);
			Exception thrown = Assert.Throws<TargetInvocationException>(() => Invoke(titles, "IGaugeTitleService", "GetTitleIndex", new object[] { null }));
			Assert.IsType<InvalidOperationException>(thrown.InnerException);
		}

		[Fact]
		public void AProjectAddsAnItemFromItsTemplateFolder()
		{
			FakeProject project = new FakeProject();
			object wrapper = Activator.CreateInstance(typeof(DesignerServiceProvider).Assembly.GetType("ProjectWrapper"), project);
			Assert.NotNull(GaugeDesignHost.Call(wrapper, "AddFromTemplate", "Gauge.vb", "Gauge1.vb"));
			Assert.Equal(new object[] { System.IO.Path.Combine("/templates", "Gauge.vb") + " Gauge1.vb" }, project.Items.ToArray());
		}
	}

	/// <summary>An automation project: its items, and the template folder its VSProject side gives.</summary>
	public interface Project
	{
		object ProjectItems { get; }
	}

	public interface VSProject
	{
		string TemplatePath { get; }
	}

	public sealed class FakeProject : Project, VSProject
	{
		public readonly FakeProjectItems Items = new FakeProjectItems();

		public object ProjectItems
		{
			get { return Items; }
		}

		public string TemplatePath
		{
			get { return "/templates"; }
		}
	}

	public sealed class FakeProjectItems : System.Collections.ArrayList
	{
		public object AddFromTemplate(string fileName, string name)
		{
			Add(fileName + " " + name);
			return this;
		}
	}

	/// <summary>A gauge-side library of its own: a container handing out a provider of its services.</summary>
	public sealed class FakeGauge : IGaugeServiceProviderContainer
	{
		public object GetProvider()
		{
			return new FakeProvider();
		}
	}

	public interface IGaugeServiceProvider
	{
		object GetService(Type type);
		object GetParametrizedService(Type type, object parameter);
		Assembly CoreAssembly { get; }
	}

	/// <summary>A title service that has only some of the members the designer's contract lists.</summary>
	public interface IGaugeTitleService
	{
		int AddNewTitle();
		int GetTitleIndex(object title);
	}

	public sealed class FakeProvider : IGaugeServiceProvider, IGaugeTitleService
	{
		public object GetService(Type type)
		{
			return type == typeof(IGaugeTitleService) ? this : null;
		}

		public object GetParametrizedService(Type type, object parameter)
		{
			return GetService(type);
		}

		public Assembly CoreAssembly
		{
			get { return typeof(FakeProvider).Assembly; }
		}

		public int AddNewTitle()
		{
			return 7;
		}

		public int GetTitleIndex(object title)
		{
			throw new InvalidOperationException("No titles here.");
		}
	}
}
