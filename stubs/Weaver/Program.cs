// Stand-in for Netcode for GameObjects' build step, which rewrites the compiled RPC methods: puts at the top of each
// [ServerRpc] and [ClientRpc] method of the game assembly (args[0]) a call that hands the call over and returns,
// unless it is being delivered: if (HandOffRpc("Name", new object[] { arguments })) return;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

var module = ModuleDefinition.ReadModule(args[0], new ReaderParameters { ReadWrite = true, ReadSymbols = true });
TypeReference behaviour = module.GetTypeReferences().FirstOrDefault(t => t.FullName == "Unity.Netcode.NetworkBehaviour");
if (behaviour == null) return;
var handOff = new MethodReference("HandOffRpc", module.TypeSystem.Boolean, behaviour) { HasThis = true };
handOff.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
handOff.Parameters.Add(new ParameterDefinition(new ArrayType(module.TypeSystem.Object)));

var rpcs = module.Types.SelectMany(t => t.Methods).Where(m => m.CustomAttributes.Any(a => a.AttributeType.Name is "ServerRpcAttribute" or "ClientRpcAttribute"));
var todo = rpcs.Where(m => !m.Body.Instructions.Any(i => i.Operand is MethodReference called && called.Name == handOff.Name)).ToList();
foreach (MethodDefinition method in todo)
{
    method.Body.SimplifyMacros();
    ILProcessor il = method.Body.GetILProcessor();
    Instruction body = method.Body.Instructions[0];
    var code = new[] { il.Create(OpCodes.Ldarg_0), il.Create(OpCodes.Ldstr, method.Name), il.Create(OpCodes.Ldc_I4, method.Parameters.Count), il.Create(OpCodes.Newarr, module.TypeSystem.Object) }.ToList();
    foreach (ParameterDefinition parameter in method.Parameters)
    {
        code.AddRange(new[] { il.Create(OpCodes.Dup), il.Create(OpCodes.Ldc_I4, parameter.Index), il.Create(OpCodes.Ldarg, parameter) });
        if (parameter.ParameterType.IsValueType) code.Add(il.Create(OpCodes.Box, parameter.ParameterType));
        code.Add(il.Create(OpCodes.Stelem_Ref));
    }
    code.AddRange(new[] { il.Create(OpCodes.Call, handOff), il.Create(OpCodes.Brfalse, body), il.Create(OpCodes.Ret) });
    code.ForEach(instruction => il.InsertBefore(body, instruction));
    method.Body.OptimizeMacros();
}
if (todo.Count > 0) module.Write(new WriterParameters { WriteSymbols = true });
