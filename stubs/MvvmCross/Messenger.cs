// Stand-in for MvvmCross 7.1 (Messenger plugin, main-thread dispatcher), which the registry here does not serve.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.Base
{
	/// <summary>
	/// Runs actions on the UI thread; a platform registers one where it has such a thread.
	/// </summary>
	public interface IMvxMainThreadAsyncDispatcher
	{
		Task ExecuteOnMainThreadAsync(Action poAction);
	}
}

namespace MvvmCross.Plugin.Messenger
{
	public abstract class MvxMessage
	{
		protected MvxMessage(object poSender) => Sender = poSender;

		public object Sender { get; }
	}

	public sealed class MvxSubscriptionToken
	{
		public Guid Id { get; } = Guid.NewGuid();
	}

	public interface IMvxMessenger
	{
		MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> poDeliveryAction) where TMessage : MvxMessage;

		void Unsubscribe<TMessage>(MvxSubscriptionToken poToken) where TMessage : MvxMessage;

		void Publish<TMessage>(TMessage poMessage) where TMessage : MvxMessage;
	}

	/// <summary>
	/// Delivers each published message to the subscribers of its type.
	/// </summary>
	public class MvxMessengerHub : IMvxMessenger
	{
		private readonly Dictionary<Type, Dictionary<Guid, Action<object>>> mdicSubscriptions = new Dictionary<Type, Dictionary<Guid, Action<object>>>();

		/// <summary>
		/// Delivers through the main-thread dispatcher, or on the publisher's thread where none is
		/// registered.
		/// </summary>
		public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> poDeliveryAction) where TMessage : MvxMessage
			=> Add(typeof(TMessage), poMessage =>
			{
				if (Mvx.IoCProvider.TryResolve(out IMvxMainThreadAsyncDispatcher loDispatcher))
				{
					loDispatcher.ExecuteOnMainThreadAsync(() => poDeliveryAction((TMessage)poMessage));
				}
				else
				{
					poDeliveryAction((TMessage)poMessage);
				}
			});

		private MvxSubscriptionToken Add(Type poMessageType, Action<object> poDelivery)
		{
			var loToken = new MvxSubscriptionToken();
			lock (mdicSubscriptions)
			{
				if (!mdicSubscriptions.TryGetValue(poMessageType, out var ldicOfType))
				{
					mdicSubscriptions[poMessageType] = ldicOfType = new Dictionary<Guid, Action<object>>();
				}
				ldicOfType[loToken.Id] = poDelivery;
			}
			return loToken;
		}

		public void Unsubscribe<TMessage>(MvxSubscriptionToken poToken) where TMessage : MvxMessage
		{
			lock (mdicSubscriptions)
			{
				if (poToken is not null && mdicSubscriptions.TryGetValue(typeof(TMessage), out var ldicOfType))
				{
					ldicOfType.Remove(poToken.Id);
				}
			}
		}

		public void Publish<TMessage>(TMessage poMessage) where TMessage : MvxMessage
		{
			List<Action<object>> lcolDeliveries;
			lock (mdicSubscriptions)
			{
				lcolDeliveries = mdicSubscriptions.TryGetValue(poMessage.GetType(), out var ldicOfType)
					? ldicOfType.Values.ToList()
					: new List<Action<object>>();
			}
			foreach (var loDelivery in lcolDeliveries)
			{
				loDelivery(poMessage);
			}
		}
	}
}
