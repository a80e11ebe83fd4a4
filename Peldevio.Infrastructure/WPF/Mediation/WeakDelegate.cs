/*
 * Holds a method and a weak reference to its target, so a registration does not keep the
 * subscriber alive. While the target lives, a delegate can be rebuilt from them on demand.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Peldevio.Infrastructure.WPF.Mediation
{
	internal sealed class WeakDelegate
	{
		private readonly Type _delegateType;
		private readonly MethodInfo _method;
		private readonly WeakReference _weakRef;

		/// <summary>
		/// Initializes a new instance of the <see cref="WeakDelegate" /> class.
		/// </summary>
		public WeakDelegate(object target, MethodInfo method)
		{
			_weakRef = new WeakReference(target);
			_method = method;
			_delegateType = Expression.GetActionType(method.GetParameters().Select(p => p.ParameterType).ToArray());
		}

		/// <summary>
		/// Gets a value indicating whether this instance is alive.
		/// </summary>
		public bool IsAlive
		{
			get { return _weakRef.IsAlive; }
		}

		/// <summary>
		/// Gets this instance.
		/// </summary>
		public Delegate Get()
		{
			var target = _weakRef.Target;
			if (target != null)
			{
				// The delegate is an Action of the method's parameter types, so the method must
				// return void, or CreateDelegate throws.
				return Delegate.CreateDelegate(_delegateType, target, _method);
			}

			return null;
		}
	}
}
