/*
 * Declares the COM-visible contract, under a fixed interface GUID, through which COM clients set
 * the server address, log in and make the other gateway calls; KWfNefir implements each member by
 * forwarding it to the WCF service channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KWfNefirBD
{

    [ComVisible(true), GuidAttribute("2BA57FCF-7818-4230-B59D-7BE6D96A8606")]
    public interface IServerGateway
    {
        void Set_Appserver(string host, string port);

        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);

    }
}
