// Part of the stand-ins: Mono's WCF ignores [ServiceKnownType(typeof(object[]))] on synchronous
// operations, so an object[] inside an object parameter or result fails to serialize. Applied to a
// contract, this makes every operation's serializer know object[], on the client and the server.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Replaces each operation's DataContractSerializerOperationBehavior with one that knows object[].
    /// </summary>
    public class ObjectArrayKnownType : DataContractSerializerOperationBehavior
    {
        public ObjectArrayKnownType(OperationDescription operation) : base(operation)
        {
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new ObjectArrayKnownType(operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            List<Type> types = new List<Type>(knownTypes);
            types.Add(typeof(object[]));
            return new DataContractSerializer(type, name, ns, types);
        }
    }
}
