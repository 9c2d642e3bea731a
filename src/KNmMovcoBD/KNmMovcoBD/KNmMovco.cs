/*
 * Exposes a COM class that passes calls from COM clients to a WCF session service through a
 * channel proxy. Arguments arrive as loose objects and are cast or wrapped into the object arrays
 * the service contract expects. Service failures come back as COMException. Set_Appserver must run
 * first to build the channel, and ProgramLogin then logs in and keeps its input. With those saved
 * values, InicializaServer can rebuild the channel and log in again, and some methods do this and
 * retry once after a communication failure or timeout. Dispose closes or aborts the channel.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using KactusDiscovery;
using KNmMovcoBD.ServiceReference;

namespace KNmMovcoBD
{
    /// <summary>
    /// The COM contract with a fixed GUID. Its methods match the service operations, but where the
    /// service takes object[] these take plain object, so a COM client can pass a variant array or
    /// DBNull.
    /// </summary>
    [Guid("E36A30A5-1599-4410-A587-FB02B19E484A")]
    [ComVisible(true)]
    public interface IKNmMovco
    {
        void Set_Appserver(string servidor, string puerto);
        /// <summary>
        /// Returns the service's result code; InicializaServer treats 1 as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError);


    }

    /// <summary>
    /// AutoDual generates a class interface with the public members for both early- and late-bound
    /// COM clients, and the ProgId lets clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ProgIdAttribute("KNmMovcoBD.KNmMovco")]
    [GuidAttribute("BB872B67-BBF3-4F11-A05B-35AD96C6F39F")]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    public class KNmMovco : IAppServer, IKNmMovco, IDisposable
    {
        /// <summary>
        /// The channel proxy, null until Set_Appserver runs. Every forwarding method dereferences
        /// it, so calls made before Set_Appserver end up in a generic catch and come back as a
        /// COMException naming NullReferenceException, except in AS_DataRequest and Generic, where
        /// a prior cast outside the try can throw first.
        /// </summary>
        IAppServerService com;
        /// <summary>
        /// The text appended to the COMException when a timeout or communication failure is not
        /// retried; it tells the user the inactivity time has passed and to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The login input saved by ProgramLogin and reused by InicializaServer to log in again.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output and error text of each re-login done by InicializaServer.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// The server and port saved by Set_Appserver so InicializaServer can rebuild the channel.
        /// </summary>
        string g_servidor;
        string g_puerto;

        #region IAppServer Members

        /// <summary>
        /// Retries once after re-login on both CommunicationException and TimeoutException. The
        /// retried call sits inside the catch block, so any exception from it leaves the method as
        /// it is, without being wrapped in a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                Object value;

                value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a Null variant
                // rather than an empty one.
                if (value == null) { return System.DBNull.Value; } else { return value; }
            }
            catch (System.ServiceModel.FaultException fex)

            {
                // FaultException derives from CommunicationException, so this handler must come
                // before the CommunicationException one. Otherwise service-side faults would
                // trigger a reconnect and retry instead of reaching the caller.
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Replaces the channel and logs in again with the stored login data before
                // repeating the same call with the same arguments.
                InicializaServer();

                Object value;

                value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (value == null) { return System.DBNull.Value; } else { return value; }
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();

                Object value;

                value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (value == null) { return System.DBNull.Value; } else { return value; }
            }
            catch (System.Exception ex)
            {
                // The exception's full type name is joined to its message with no separator, for
                // example "System.InvalidCastException" followed directly by the message.
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }

        }

        /// <summary>
        /// CommandText is normalized before the call: null becomes "". Params is normalized too:
        /// DBNull becomes "", and anything that is not an object[] is wrapped in a one-element
        /// array. For example, Params = 5 is sent as {5}, and Params = DBNull is sent as {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";


            object[] ArrParams;

            if (Params is object[] && !(Params is DBNull))
                ArrParams = (object[])Params;
            else
            {
                ArrParams = new object[1];
                ArrParams[0] = Params;
            }




            try
            {
                object value;

                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                // The caller's Params is reset to "" after each call, so changes the service makes
                // to ArrParams are not passed back through the ref argument.
                Params = "";
                return value;

            }


            catch (System.ServiceModel.FaultException fex)

            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                object value;

                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                Params = "";
                return value;
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                object value;

                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                Params = "";
                return value;
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. DBNull is sent as {""}, and null passes through as a
        /// null array. Any other type makes the cast throw InvalidCastException before the try, so
        /// that error is not turned into a COMException here.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ArrData;
            if (!(Data is DBNull))
                ArrData = (object[])Data;
            else
            {
                ArrData = new object[1];
                ArrData[0] = "";
            }
            try
            {

                return com.AS_DataRequest(ProviderName, ArrData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Only a CommunicationException triggers re-login and one retry; a timeout is
                // reported with the inactivity message.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, ArrData);



            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one retry after re-login on
        /// CommunicationException, and a COMException with the inactivity message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// The same retry rules as AS_GetProviderNames. OwnerData passes straight through by
        /// reference.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// The same retry rules as AS_GetProviderNames. Row is passed as received, without
        /// conversion to an array.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Never retries. A communication failure is passed back with only its own message, and a
        /// timeout with the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                 com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
        
            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));

            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }

        #endregion


        #region Metodos Propios del Servidor

        /// <summary>
        /// Needs Set_Appserver and ProgramLogin to have run before, because it uses their saved
        /// server, port and login data. The channel is rebuilt first, since the login has to go
        /// over the new channel. ProgramLogin returns 0 rather than throwing when communication
        /// fails or times out, so only a returned 1 stops the caller's retry here.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);

            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw (new COMException(g_Txterror));
            }
        }
        /// <summary>
        /// Saves the server and port for later reconnects, then takes the Channel of a
        /// ServiceWrapper built for them. The previous proxy in com is replaced without being
        /// closed.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;

            var wrapper = new ServiceWrapper<IAppServerService>(servidor, puerto);
            com = wrapper.Channel;
        }


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {


                // The input is saved before the call, so even a login that fails or throws still
                // leaves it available for InicializaServer.
                g_data_in = p_data_in;//guarda los datos de login para reconectarse por ejemplo en caso de time out

                // A non-array input throws InvalidCastException here. The generic catch then turns
                // it into a COMException carrying only the message, without the type name used
                // elsewhere.
                object[] objConex = (object[])p_data_in;
                object[] valores;

                int result = com.ProgramLogin(objConex, out valores, out p_txtError);
                p_data_out = valores;
                return result;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Communication failures and timeouts do not throw here. They return 0, with a
                // boxed 0 as output and the exception message as error text, which is what lets
                // InicializaServer go on to its retry.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }

            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.Message));
            }
        }
        /// <summary>
        /// DBNull is sent as the one-element array {""}; any other value must be an object[]. The
        /// cast is outside the try, so a wrong type throws an unwrapped InvalidCastException. This
        /// method never retries.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] objetos;
            if (pDataIN is DBNull)
            {
                objetos = new object[1];
                objetos[0] = "";
            }
            else
                objetos = (object[])pDataIN;


            try
            {
                object[] valores;
                int resultado = com.Generic(objetos, out valores);
                pDataOUT = valores;
                return resultado;

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// This method and those below put two spaces between the exception type name and the
        /// message, unlike the AS_ methods. Communication failures and timeouts are not retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                 com.ActualizarSalidas(pStCodProg);

            }

            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array argument comes back as a COMException naming
        /// InvalidCastException. The result array is passed back unchanged through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objetosPrg = (object[])pArrPrograma;
                object[] valores;
                com.BuscarPathProgramaArreglo(objetosPrg, pStParams, pStTipUsua, pStCodUsua, out valores);
                pDataOUT = valores;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged. The input must be an object[]; any other
        /// type is reported through the generic handler.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] objetos = (object[])pDataIN;

                return com.GenerarRMT(objetos);

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        /// <summary>
        /// The same input rules as GenerarRMT; there is nothing to return.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                object[] objetos = (object[])pDataIN;

                com.AsignaEmpresa(objetos);

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        /// <summary>
        /// Retries once after re-login on both CommunicationException and TimeoutException. Each
        /// handler casts the input again, because the variables from the try block are out of scope
        /// there. Errors from the retried call are not wrapped in a COMException.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)

        {

            try
            {

                object[] parametros = (object[])pDataIN;

                object[] valores;




                int result = com.EjecutarSQL(parametros, out valores, out pStError);

                pDataOUT = valores;

                return result;

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                object[] parametros = (object[])pDataIN;
                object[] valores;




                int result = com.EjecutarSQL(parametros, out valores, out pStError);

                pDataOUT = valores;

                return result;
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                object[] parametros = (object[])pDataIN;
                object[] valores;




                int result = com.EjecutarSQL(parametros, out valores, out pStError);

                pDataOUT = valores;

                return result;
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message));
            }

        }
        #endregion


        #region IDisposable Members
        void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Calling Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
        /// If Set_Appserver never ran and com is null, nothing happens.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                    ((IClientChannel)com).Close();
            }

        }

        #endregion
    }


}
