/*
 * Builds WCF client channels to a net.tcp service at a given host and port for the contract T,
 * with transport security turned off. Before any channel is made, the constructor gives each
 * operation of the contract a KnownTypesOperationBehavior in place of its default serializer
 * behavior. Every serializer that behavior creates also knows the types named by
 * [ServiceKnownType] on the operation's synchronous method.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            KnownTypesOperationBehavior.Apply(factory.Endpoint.Contract);
        }

        public T Channel
        {
            // Each read of Channel creates another channel from the same factory, so two reads
            // give two separate channels.
            get { return factory.CreateChannel(); }
        }
    }

    // Mono's WCF leaves [ServiceKnownType] unread on synchronous operations: this serializer behavior adds them.
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        private OperationDescription operation;

        public KnownTypesOperationBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            List<Type> types = new List<Type>(knownTypes);
            // Only attributes declared directly on the synchronous method are read (inherit is
            // false), not those placed on the contract interface.
            foreach (ServiceKnownTypeAttribute attr in operation.SyncMethod.GetCustomAttributes(typeof(ServiceKnownTypeAttribute), false))
                types.Add(attr.Type);
            return base.CreateSerializer(type, name, ns, types);
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                // Removing the default serializer behavior first leaves the subclass added next as
                // the operation's serializer behavior.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesOperationBehavior(operation));
            }
        }
    }
}
