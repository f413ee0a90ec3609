// Plays the part of a COM client of KNmAcEncBD.KNmAcEnc: mono Example.exe <host> <port> <user>
using System;
using KNmAcEncBD;

namespace Example
{
    /// <summary>
    /// Needs three arguments, host, port and user, in that order; fewer than three throw when args
    /// is indexed.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmAcEnc lvEnc = new KNmAcEnc();
            object lvDataOUT;
            // Passed by ref to the AS_ calls below that take OwnerData; after AS_Execute, the
            // KNmAcEncWCF server has put the command text into it, which the AS_Execute line
            // prints.
            object lvOwnerData = "";
            string lvStError;
            int lvRecsOut;
            int lvErrorCount;

            // Host and port must be set before ProgramLogin, and ProgramLogin must come before the
            // rest, since the KNmAcEncWCF server faults any other call in a session without a
            // login.
            lvEnc.Set_Appserver(args[0], args[1]);
            Console.WriteLine("ProgramLogin: " + lvEnc.ProgramLogin(new object[] { args[2] }, out lvDataOUT, out lvStError) + " " + lvStError);

            // Stores "paquete" under "Empleados" first, so the AS_GetRecords that follows returns
            // it with 1 record instead of 0.
            Console.WriteLine("AS_ApplyUpdates: " + lvEnc.AS_ApplyUpdates("Empleados", "paquete", 0, out lvErrorCount, ref lvOwnerData) + " errores " + lvErrorCount);
            // DBNull.Value reaches the server as a one-item array, so AS_GetParams below prints 1.
            object lvParams = DBNull.Value;
            Console.WriteLine("AS_GetRecords: " + lvEnc.AS_GetRecords("Empleados", -1, out lvRecsOut, 0, null, ref lvParams, ref lvOwnerData) + " registros " + lvRecsOut);
            Console.WriteLine("AS_GetParams: " + lvEnc.AS_GetParams("Empleados", ref lvOwnerData));
            Console.WriteLine("AS_RowRequest: " + lvEnc.AS_RowRequest("Empleados", "fila", 0, ref lvOwnerData));
            Console.WriteLine("AS_GetProviderNames: " + lvEnc.AS_GetProviderNames());
            lvParams = "";
            lvEnc.AS_Execute("Empleados", "select 1", ref lvParams, ref lvOwnerData);
            Console.WriteLine("AS_Execute: " + lvOwnerData);
            // DBNull.Value counts as one item here as well.
            Console.WriteLine("AS_DataRequest: " + lvEnc.AS_DataRequest("Empleados", DBNull.Value));

            // Generic sends the array back, so the cast to object[] holds and prints 2 and a,b.
            Console.WriteLine("Generic: " + lvEnc.Generic(new object[] { "a", "b" }, out lvDataOUT) + " " + String.Join(",", (object[])lvDataOUT));
            Console.WriteLine("BuscarFechaServidor: " + lvEnc.BuscarFechaServidor());
            lvEnc.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: hecho");
            lvEnc.ActualizarSalidas("KNmAcEnc");
            Console.WriteLine("ActualizarSalidas: hecho");
            lvEnc.BuscarPathProgramaArreglo(new object[] { "KNmEmple" }, "", "U", args[2], out lvDataOUT);
            Console.WriteLine("BuscarPathProgramaArreglo: " + String.Join(",", (object[])lvDataOUT));
            // KNmAcEncWCF answers with the item count, 1 here, as it does for EjecutarSQL,
            // Procesar and Progreso.
            Console.WriteLine("GenerarRMT: " + lvEnc.GenerarRMT(new object[] { "rmt" }));
            Console.WriteLine("EjecutarSQL: " + lvEnc.EjecutarSQL(new object[] { "select 1" }, out lvDataOUT, out lvStError) + " " + lvStError);
            Console.WriteLine("Procesar: " + lvEnc.Procesar(new object[] { "p1" }, out lvDataOUT, out lvStError) + " " + lvStError);
            Console.WriteLine("Progreso: " + lvEnc.Progreso(new object[] { "p1" }, out lvDataOUT, out lvStError) + " " + lvStError);
            // Later calls on a disposed instance throw COMException.
            lvEnc.Dispose();
        }
    }
}
