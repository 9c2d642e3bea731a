using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Canal WCF (net.tcp) al servidor de aplicaciones en servidor:puerto.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + servidor + ":" + puerto + "/");
            // Must run before CreateChannel: the factory opens on its first channel, and later
            // changes to the contract's behaviors are not applied.
            TiposConocidos.Agregar(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }

    // Mono no entrega al serializador los ServiceKnownType de una operación síncrona:
    // este comportamiento le da object[], el arreglo de variantes de MIDAS.
    public class TiposConocidos : DataContractSerializerOperationBehavior
    {
        public TiposConocidos(OperationDescription operacion) : base(operacion) { }

        public static void Agregar(ContractDescription contrato)
        {
            // Call once per contract: the behaviors collection is keyed by type, so adding a
            // second TiposConocidos to one operation throws.
            foreach (var operacion in contrato.Operations)
                operacion.Behaviors.Add(new TiposConocidos(operacion));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The caller's list is copied, so its known types stay as given.
            return base.CreateSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
        }
    }
}
