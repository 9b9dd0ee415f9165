/*
 * Lists the SQL Server instances installed on the local machine by reading the SQL Server key
 * under HKEY_LOCAL_MACHINE. It first looks for the Instance Names\SQL subkey and, if that is
 * missing, falls back to the InstalledInstances value. For each instance it builds a connectable
 * name from the machine name and reads SQLPath, SQLDataRoot and PatchLevel from that instance's
 * Setup key when one exists. Any exception is swallowed, and the method returns whatever it has
 * collected so far.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Sage.ClassConversion
{
    class SQLInstance
    {
        #region Variables publicas
        public static List<SQLInstance> GetLocalInstances()
        {
            List<SQLInstance> instances = null;
            try
            {
                instances = new List<SQLInstance>();
                RegistryKey rkhlm = Microsoft.Win32.Registry.LocalMachine;
                // If this key is absent, rksql is null and the next call throws; the empty catch
                // below then makes the method return an empty list.
                RegistryKey rksql = rkhlm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server");
                object instancenames = null;
                // Each value name under this subkey is one instance; when the subkey is missing,
                // the else branch reads the InstalledInstances value instead.
                RegistryKey rksqlinst = rksql.OpenSubKey(@"Instance Names\SQL");
                string InstanceName;
                SQLInstance rg;
                RegistryKey rksetup;
                string[] sqlinstances;
                if (rksqlinst != null)
                {
                    foreach (string inst in rksqlinst.GetValueNames())
                    {
                        rg = new SQLInstance();
                        rg.RegistryName = inst;
                        // The default instance MSSQLSERVER, matched case-insensitively, is reached
                        // by the machine name alone; any other becomes machine\name, e.g.
                        // SQLEXPRESS on host PC1 gives PC1\SQLEXPRESS.
                        rg.InstanceName = string.Compare(inst, "MSSQLSERVER", true) == 0 ? Environment.MachineName : Environment.MachineName + @"\" + inst;
                        // The value's data names a subkey below the SQL Server key whose Setup
                        // child holds the paths.
                        rksetup = rksql.OpenSubKey(rksqlinst.GetValue(inst) + @"\Setup");
                        if (rksetup != null)
                        {
                            // Appending an empty string turns a missing value (null) into "", so
                            // these fields are never null once a Setup key is found.
                            rg.SQLPath = rksetup.GetValue("SQLPath") + "";
                            rg.SQLDataRoot = rksetup.GetValue("SQLDataRoot") + "";
                            rg.PatchLevel = rksetup.GetValue("PatchLevel") + "";
                            rksetup.Close();
                        }
                        instances.Add(rg);
                    }
                    rksqlinst.Close();
                }
                else
                {
                    instancenames = rksql.GetValue("InstalledInstances");
                    if (instancenames != null)
                    {
                        // The cast expects a multi-string value; any other stored type throws, and
                        // the catch then returns the list as built so far.
                        sqlinstances = (string[])instancenames;
                        if (sqlinstances.Length > 0)
                        {
                            foreach (string inst in sqlinstances)
                            {
                                rg = new SQLInstance();
                                rg.RegistryName = inst;
                                rg.InstanceName = string.Compare(inst, "MSSQLSERVER", true) == 0 ? Environment.MachineName : Environment.MachineName + @"\" + inst;
                                // Setup is looked for first under the SQL Server key by instance
                                // name, then directly under SOFTWARE\Microsoft\<name>.
                                rksqlinst = rksql.OpenSubKey(inst + @"\Setup");
                                if (rksqlinst == null)
                                {
                                    rksqlinst = rkhlm.OpenSubKey(@"SOFTWARE\Microsoft\" + inst + @"\Setup");
                                }
                                if (rksqlinst != null)
                                {
                                    rg.SQLPath = rksqlinst.GetValue("SQLPath") + "";
                                    rg.SQLDataRoot = rksqlinst.GetValue("SQLDataRoot") + "";
                                    rg.PatchLevel = rksqlinst.GetValue("PatchLevel") + "";
                                    rksqlinst.Close();
                                }
                                instances.Add(rg);
                            }
                        }
                    }
                }
                rksql.Close();
            }
            catch { }
            // A failure partway through yields a partial or empty list rather than null.
            return instances;
        }
        /// <summary>
        /// Filled only by GetLocalInstances; the path and patch fields stay null when no Setup key
        /// was found for the instance.
        /// </summary>
        public string RegistryName;
        public string InstanceName;
        public string SQLPath;
        public string SQLDataRoot;
        public string PatchLevel;

        #endregion
    }
}
