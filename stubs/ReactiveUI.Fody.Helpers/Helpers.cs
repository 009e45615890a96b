// Stand-in for ReactiveUI.Fody.Helpers (not served). [Reactive] is woven by stubs/ReactiveUI.Fody;
// ToPropertyEx writes each value into the [ObservableAsProperty] auto-property's own backing field,
// so its getter reads the last value set, and raises the change on the object.
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class ObservableAsPropertyAttribute : Attribute { }

    public static class ObservableAsPropertyExtensions
    {
        public static IDisposable ToPropertyEx<TObj, TRet>(this IObservable<TRet> item, TObj source,
            Expression<Func<TObj, TRet>> property, TRet initialValue = default, bool deferSubscription = false,
            IScheduler scheduler = null) where TObj : ReactiveObject
        {
            var name = ((MemberExpression)property.Body).Member.Name;
            FieldInfo field = null;
            for (var type = source.GetType(); field == null && type != null; type = type.BaseType)
                field = type.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null) throw new InvalidOperationException($"{name} is not an auto-property");

            field.SetValue(source, initialValue);
            return item.ObserveOn(scheduler ?? RxApp.MainThreadScheduler).Subscribe(value =>
            {
                if (Equals(field.GetValue(source), value)) return;
                source.RaisePropertyChanging(name);
                field.SetValue(source, value);
                source.RaisePropertyChanged(name);
            });
        }
    }
}
