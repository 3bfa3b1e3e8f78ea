/*
 * Registers public concrete classes of this assembly with ServiceImplementations, once, from the
 * static constructor; Initialize has an empty body and only forces that constructor to run.
 */
using System;
using System.Linq;
using System.Reflection;
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.UI.Interfaces;
namespace Fennotor.WorkPlan.UI
{
	public static class ServiceRegistrator
	{
		private static readonly Assembly ThisAssembly;

		static ServiceRegistrator()
		{
			ThisAssembly = Assembly.GetExecutingAssembly();
			RegisterServices();
			RegisterViews();
		}

		public static void Initialize()
		{
		}

		private static void RegisterServices()
		{
			var serviceObjectTypes = ThisAssembly.GetExportedTypes()
				.Where(type => type.IsClass && !type.IsAbstract)
				.Where(type => type.Name.EndsWith("Service"))
				.Select(type => new { type = type, iface = type.GetInterface("I" + type.Name) })
				.Where(e => e.iface != null)
				.Select(e => new ServiceRegistrationInfo(e.iface, e.type));

			foreach (var serviceRegistration in serviceObjectTypes)
				ServiceImplementations.Register(serviceRegistration);
		}


		private static void RegisterViews()
		{
			// Each concrete IView class must implement exactly one interface derived from IView,
			// else Single throws during type initialization.
			var viewObjectTypes = ThisAssembly.GetExportedTypes()
				.Select(type => new
				{
					type,
					viewInterfaces = type.GetInterfaces().Where(iface => iface != typeof (IView)).Where(iface => typeof (IView).IsAssignableFrom(iface))
				})
				.Where(e => e.type.IsClass && !e.type.IsAbstract)
				.Where(e => typeof (IView).IsAssignableFrom(e.type))
				.Select(e => new ServiceRegistrationInfo(e.viewInterfaces.Single(), e.type));

			foreach (var serviceRegistration in viewObjectTypes)
				ServiceImplementations.Register(serviceRegistration);
		}
	}
}
