// Stand-in for MvvmCross 7.1 (IoC), which the registry here does not serve.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace MvvmCross
{
	/// <summary>
	/// Entry point to the IoC container of the running program.
	/// </summary>
	public static class Mvx
	{
		private static IMvxIoCProvider moIoCProvider;

		public static IMvxIoCProvider IoCProvider => moIoCProvider ?? MvxIoCProvider.Initialize();

		internal static void SetIoCProvider(IMvxIoCProvider poProvider) => moIoCProvider = poProvider;
	}
}

namespace MvvmCross.IoC
{
	public interface IMvxIoCProvider
	{
		void RegisterSingleton<TInterface>(TInterface poInstance) where TInterface : class;

		void RegisterSingleton(Type poInterfaceType, Func<object> poConstructor);

		T Resolve<T>() where T : class;

		bool TryResolve<T>(out T poResolved) where T : class;

		object IoCConstruct(Type poType);
	}

	/// <summary>
	/// Singletons by interface; lazy ones are built on first resolve, by constructor injection.
	/// </summary>
	public class MvxIoCProvider : IMvxIoCProvider
	{
		private readonly ConcurrentDictionary<Type, Lazy<object>> mdicSingletons = new ConcurrentDictionary<Type, Lazy<object>>();

		/// <summary>
		/// Makes a new container the program's one, holding the framework's messenger and
		/// navigation service.
		/// </summary>
		public static IMvxIoCProvider Initialize()
		{
			var loProvider = new MvxIoCProvider();
			Mvx.SetIoCProvider(loProvider);
			loProvider.RegisterSingleton(typeof(IMvxMessenger), () => new MvxMessengerHub());
			loProvider.RegisterSingleton(typeof(IMvxNavigationService), () => new MvxNavigationService());
			return loProvider;
		}

		public void RegisterSingleton<TInterface>(TInterface poInstance) where TInterface : class
			=> mdicSingletons[typeof(TInterface)] = new Lazy<object>(poInstance);

		public void RegisterSingleton(Type poInterfaceType, Func<object> poConstructor)
			=> mdicSingletons[poInterfaceType] = new Lazy<object>(poConstructor);

		public T Resolve<T>() where T : class
			=> (T)Resolve(typeof(T)) ?? throw new InvalidOperationException("Nothing is registered for " + typeof(T).FullName);

		public bool TryResolve<T>(out T poResolved) where T : class
		{
			poResolved = (T)Resolve(typeof(T));
			return poResolved is not null;
		}

		private object Resolve(Type poType)
			=> mdicSingletons.TryGetValue(poType, out Lazy<object> loSingleton) ? loSingleton.Value : null;

		/// <summary>
		/// Uses the constructor with the most parameters that all resolve.
		/// </summary>
		public object IoCConstruct(Type poType)
		{
			var loConstructor = poType.GetConstructors()
				.OrderByDescending(c => c.GetParameters().Length)
				.FirstOrDefault(c => c.GetParameters().All(p => mdicSingletons.ContainsKey(p.ParameterType)))
				?? throw new InvalidOperationException("No constructor of " + poType.FullName + " can be resolved");
			return loConstructor.Invoke(loConstructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
		}
	}

	public class ServiceTypeAndImplementationTypePair
	{
		public ServiceTypeAndImplementationTypePair(List<Type> poServiceTypes, Type poImplementationType)
		{
			ServiceTypes = poServiceTypes;
			ImplementationType = poImplementationType;
		}

		public List<Type> ServiceTypes { get; }

		public Type ImplementationType { get; }
	}

	public static class MvxTypeExtensions
	{
		public static IEnumerable<Type> EndingWith(this IEnumerable<Type> poTypes, string ptEnding)
			=> poTypes.Where(t => t.Name.EndsWith(ptEnding, StringComparison.Ordinal));

		public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> poTypes)
			=> poTypes.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

		/// <summary>
		/// All interfaces of one type share the one instance, created on the first resolve.
		/// </summary>
		public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> poPairs)
		{
			foreach (var loPair in poPairs)
			{
				var loInstance = new Lazy<object>(() => Mvx.IoCProvider.IoCConstruct(loPair.ImplementationType));
				foreach (Type loServiceType in loPair.ServiceTypes)
				{
					Mvx.IoCProvider.RegisterSingleton(loServiceType, () => loInstance.Value);
				}
			}
		}
	}
}
