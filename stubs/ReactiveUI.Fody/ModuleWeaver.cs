// Stand-in for ReactiveUI.Fody's weaver (not served): each auto-property marked [Reactive] on a
// ReactiveObject gets a setter that calls RaiseAndSetIfChanged, so setting it raises PropertyChanged.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }

    /// <summary>
    /// Only [Reactive] setters are rewritten. The ReactiveUI.Fody weaver also rewrites
    /// [ObservableAsProperty] getters to read a generated helper field, but this stub leaves them
    /// as plain auto-properties for ToPropertyEx to fill.
    /// </summary>
    public override void Execute()
    {
        var raiseAndSet = ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions")
            .Methods.Single(m => m.Name == "RaiseAndSetIfChanged"));
        foreach (var type in ModuleDefinition.GetTypes().Where(IsReactiveObject))
        {
            foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute")))
            {
                var field = property.GetMethod?.Body.Instructions.Select(i => i.Operand).OfType<FieldReference>().FirstOrDefault();
                if (field == null || property.SetMethod == null || type.HasGenericParameters)
                {
                    WriteError($"[Reactive] needs a non-generic auto-property with a setter: {type.FullName}.{property.Name}");
                    continue;
                }

                var call = new GenericInstanceMethod(raiseAndSet);
                call.GenericArguments.Add(type);
                call.GenericArguments.Add(property.PropertyType);
                var body = property.SetMethod.Body;
                body.Instructions.Clear();
                var il = body.GetILProcessor();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldflda, field);
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Call, call);
                il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ret);
                body.OptimizeMacros();
            }
        }
    }

    private static bool IsReactiveObject(TypeDefinition type)
    {
        for (var current = type; current != null; current = current.BaseType?.Resolve())
            if (current.FullName == "ReactiveUI.ReactiveObject" || current.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject"))
                return true;
        return false;
    }

    public override bool ShouldCleanReference => false;
}
