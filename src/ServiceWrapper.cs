using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the channel factory for contract T on net.tcp without security, at
    /// net.tcp://{serverAddress}/{serviceName}: serverAddress is the server's host:port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> factory;

        public ServiceWrapper(string serverAddress, string serviceName)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + serverAddress + "/" + serviceName));
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
        }

        /// <summary>
        /// A new channel of the factory; under Mono it connects at once.
        /// </summary>
        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }

    /// <summary>
    /// Mono's formatter reads an operation's known types only for async operations, so an
    /// object[] inside an object would not be expected. This serializer behavior adds the
    /// operation's KnownTypes to every serializer it creates.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            List<Type> types = new List<Type>(knownTypes ?? new Type[0]);
            types.AddRange(operation.KnownTypes);
            return base.CreateSerializer(type, name, ns, types);
        }

        /// <summary>
        /// Replaces the serializer behavior of each operation of the contract, on a client or a
        /// service endpoint.
        /// </summary>
        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
