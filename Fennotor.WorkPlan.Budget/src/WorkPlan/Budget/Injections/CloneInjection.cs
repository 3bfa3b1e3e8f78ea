/*
 * Deep-copies an object's properties onto a target with ValueInjecter: for each source property,
 * the target's same-named property receives a clone. Value types and strings are copied as they
 * are, while arrays, generic enumerables and other reference types are rebuilt as fresh instances
 * filled by recursive injection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Omu.ValueInjecter;
using Omu.ValueInjecter.Injections;

namespace Fennotor.WorkPlan.Budget.Injections
{
    public class CloneInjection : LoopInjection
    {
        protected override void Execute(PropertyInfo sp, object source, object target)
        {
            // A source property with no same-named target property, or with a null value, is
            // skipped, and the target keeps its current value.
            var tp = target.GetType().GetProperty(sp.Name);
            if (tp == null)
                return;
            var val = sp.GetValue(source);
            if (val == null)
                return;
            tp.SetValue(target, GetClone(sp, val));
        }

        static object GetClone(PropertyInfo sp, object val)
        {
            if (sp.PropertyType.IsValueType || sp.PropertyType == typeof(string))
                return val;

            if (sp.PropertyType.IsArray)
            {
                var arr = val as Array;
                // Clone gives a shallow copy, so each reference-type element is then replaced by a
                // new instance of its runtime type, filled recursively; this needs a parameterless
                // constructor.
                var copied = arr.Clone() as Array;
                for (var i = 0; i < arr.Length; i++)
                {
                    var el = arr.GetValue(i);
                    if (el != null && !el.GetType().IsValueType && !(el is string))
                        copied.SetValue(Activator.CreateInstance(el.GetType()).InjectFrom<CloneInjection>(el), i);
                }
                return copied;
            }

            if (sp.PropertyType.IsGenericType)
            {
                // Interfaces are checked on the generic type definition, so List<> counts as
                // enumerable. The copy is built as a List<T> of the first type argument, whatever
                // the declared collection type.
                var isEnumerable = sp.PropertyType.GetGenericTypeDefinition().GetInterfaces().Contains(typeof(IEnumerable));
                if (isEnumerable)
                {
                    var t = sp.PropertyType.GetGenericArguments()[0];
                    var listType = typeof(List<>).MakeGenericType(t);
                    var list = Activator.CreateInstance(listType);
                    var addMethod = listType.GetMethod("Add");

                    foreach (var el in val as IEnumerable)
                    {
                        var o = t.IsValueType || t == typeof(string) ? el : Activator.CreateInstance(t).InjectFrom<CloneInjection>(el);
                        addMethod.Invoke(list, new[] { o });
                    }

                    return list;
                }
                return val; // nondeep
            }
            // reference type
            return Activator.CreateInstance(sp.PropertyType).InjectFrom<CloneInjection>(val);
        }
    }
}
