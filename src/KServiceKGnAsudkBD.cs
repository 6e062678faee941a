using System;
using System.Runtime.InteropServices;

namespace KGnAsudkBD
{

    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [Guid("38A49465-BFDD-49F1-8498-8692440AD4F1")]
    [System.Runtime.InteropServices.ProgIdAttribute("KGnAsudkBD.KGnAsudk")]
    public class KGnAsudk : IKGnAsudk, Midas.IAppServer, IDisposable
    {
        private ServiceReference.IKactusWcfService com;

        private object g_data_in = null;
        private object g_data_out = null;
        private string g_Txterror = null;
        private string g_host = null;
        private string g_port = null;
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KGnAsudk()
        {
        }

        private void InicializaServer()
        {
            this.Set_Appserver(g_host, g_port);
            if (1 == this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror))
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #region Appserver Interface
    
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            System.Diagnostics.Stopwatch lWatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                System.Object lres = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lres == null) return System.DBNull.Value;

                return lres;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                System.Object lres = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lres == null) return System.DBNull.Value;
                return lres;
            }
            catch (System.TimeoutException exc)
            {
                // Only a connection dropped before the call's time ran out is sent again: after that the server may have applied it.
                if (lWatch.Elapsed >= ((System.ServiceModel.IContextChannel)(com)).OperationTimeout)
                    throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
                InicializaServer();
                System.Object lres = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lres == null) return System.DBNull.Value;
                return lres;
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";
            object[] lPar = null;
            if (Params is object[])
                lPar = (object[])Params;
            else
            {
                lPar = new object[1];
                lPar[0] = Params;
            }
            try
            {

                System.Object lres = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lPar, ref OwnerData);
                Params = "";
                return lres;

            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                System.Object lres = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lPar, ref OwnerData);
                Params = "";
                return lres;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                System.Object lres = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lPar, ref OwnerData);
                Params = "";
                return lres;
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lPar = null;
            if (!(Data is System.DBNull))
                lPar = (object[])Data;
            else
            {
                lPar = new object[1];
                lPar[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, lPar);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lPar);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }
    
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        #endregion


        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            KactusDiscovery.ServiceWrapper<ServiceReference.IKactusWcfService> sw = new KactusDiscovery.ServiceWrapper<ServiceReference.IKactusWcfService>(host, port);
            if (com != null) ((System.ServiceModel.IClientChannel)(com)).Abort();
            com = sw.Channel;
        }
    
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] p_dat_in = (object[])p_data_in;
                object[] p_dat_out;
                int lres = com.ProgramLogin(p_dat_in, out p_dat_out, out p_txtError);
                p_data_out = p_dat_out;
                return lres;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                p_data_out = 0;
                p_txtError = exc.Message;
                return 1;
            }
            catch (System.TimeoutException exc)
            {
                p_data_out = 0;
                p_txtError = exc.Message;
                return 1;
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lpDataIN;
            if (!(pDataIN is System.DBNull))
                lpDataIN = (object[])pDataIN;
            else
            {
                lpDataIN = new object[1];
                lpDataIN[0] = "";
            }
            try
            {
                object[] lpDataOUT;
                int lres = com.Generic(lpDataIN, out lpDataOUT);
                pDataOUT = lpDataOUT;
                return lres;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }

        }



        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] lpArrPrograma = (object[])pArrPrograma;
                object[] lpDataOUT;
                com.BuscarPathProgramaArreglo(lpArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lpDataOUT);
                pDataOUT = lpDataOUT;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }


        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] lpDataIN = (object[])pDataIN;
                return com.GenerarRMT(lpDataIN);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }

        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lpDataIN = (object[])pDataIN;
                com.AsignaEmpresa(lpDataIN);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            System.Diagnostics.Stopwatch lWatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                object[] lpDataIN = (object[])pDataIN;
                object[] lpDataOUT;
                int lres = com.EjecutarSQL(lpDataIN, out lpDataOUT, out pStError);
                pDataOUT = lpDataOUT;
                return lres;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] lpDataIN = (object[])pDataIN;
                object[] lpDataOUT;
                int lres = com.EjecutarSQL(lpDataIN, out lpDataOUT, out pStError);
                pDataOUT = lpDataOUT;
                return lres;
            }
            catch (System.TimeoutException exc)
            {
                // Only a connection dropped before the call's time ran out is sent again: after that the server may have run it.
                if (lWatch.Elapsed >= ((System.ServiceModel.IContextChannel)(com)).OperationTimeout)
                    throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
                InicializaServer();
                object[] lpDataIN = (object[])pDataIN;
                object[] lpDataOUT;
                int lres = com.EjecutarSQL(lpDataIN, out lpDataOUT, out pStError);
                pDataOUT = lpDataOUT;
                return lres;
            }
            catch (System.Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)(com)).State ==
                    System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)(com)).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)(com)).Close();
                }
            }
        }
        #endregion
    }


    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [Guid("73BF110F-5889-4C99-9E08-7A25324F6AD5")]
    public interface IKGnAsudk
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}

namespace KGnAsudkBD.ServiceReference
{
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKGnAsudkWCF", SessionMode = System.ServiceModel.SessionMode.Required)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IKactusWcfService
    {
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKGnAsudkWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/AS_GetRecords", ReplyAction = "http://kactus/IKGnAsudkWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/AS_DataRequest", ReplyAction = "http://kactus/IKGnAsudkWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKGnAsudkWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/AS_GetParams", ReplyAction = "http://kactus/IKGnAsudkWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/AS_RowRequest", ReplyAction = "http://kactus/IKGnAsudkWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/AS_Execute", ReplyAction = "http://kactus/IKGnAsudkWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/ProgramLogin", ReplyAction = "http://kactus/IKGnAsudkWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/Generic", ReplyAction = "http://kactus/IKGnAsudkWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKGnAsudkWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKGnAsudkWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKGnAsudkWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/GenerarRMT", ReplyAction = "http://kactus/IKGnAsudkWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKGnAsudkWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnAsudkWCF/EjecutarSQL", ReplyAction = "http://kactus/IKGnAsudkWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }

}
