/*
 * COM-visible contract for the connection, login and service-call methods of KNmAcdis; the AS_
 * data-access methods are not part of it.
 */
using System;
using System.ServiceModel;
using KNmAcdisBD.ServiceReference;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KNmAcdisBD
{
    /// <summary>
    /// The fixed Guid gives the interface the same COM identity on every registration.
    /// </summary>
    [ComVisible(true)]
    [Guid("355BC8C4-E42A-4180-8210-A0F917AA48A8")]
    public interface IKNmAcdis
    {
        /// <summary>
        /// Must be called before the others, because it creates the channel they use.
        /// </summary>
        void Set_Appserver(string p_servidor, string p_puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
                                       out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
