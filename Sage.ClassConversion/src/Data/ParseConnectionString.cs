using System.Data.SqlClient;

namespace Sage.ClassConversion.Data
{
    /// <summary>
    /// Clase estática para parsear la cadena de conexión.
    /// </summary>
    public static class ParseConnectionString
    {
        /// <summary>
        /// Obtiene el servidor contenido en la cadena de conexión.
        /// </summary>
        /// <param name="connectionString">Cadena de conexión a Sql Server.</param>
        public static string GetDataSource(string connectionString)
        {
            // Every getter parses the string again; a malformed string throws from the
            // SqlConnectionStringBuilder constructor.
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);
            if (sb.DataSource.Length == 0)
            {
                throw new System.ArgumentException("No se ha detectado la instancia de SQL Server en la cadena de conexión.");
            }

            return (sb.DataSource);
        }
        /// <summary>
        /// Obtiene la base de datos contenida en la cadena de conexión.
        /// </summary>
        /// <param name="connectionString">Cadena de conexión a Sql Server.</param>
        public static string GetDatabase(string connectionString)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);
            if (sb.InitialCatalog.Length == 0)
            {
                throw new System.ArgumentException("No se ha detectado base de datos en la cadena de conexión.");
            }

            return (sb.InitialCatalog);
        }
        /// <summary>
        /// Obtiene el usuario contenido en la cadena de conexión.
        /// </summary>
        /// <param name="connectionString">Cadena de conexión a Sql Server.</param>
        public static string GetUser(string connectionString)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);
            // With integrated security there may be no user or password, and these two getters
            // then throw instead of returning "".
            if (sb.UserID.Length == 0)
            {
                throw new System.ArgumentException("No se ha detectado el inicio de sesión en la cadena de conexión.");
            }

            return (sb.UserID);
        }
        /// <summary>
        /// Obtiene la contraseña contenida en la cadena de conexión.
        /// </summary>
        /// <param name="connectionString">Cadena de conexión a Sql Server.</param>
        public static string GetPassword(string connectionString)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);
            if (sb.Password.Length == 0)
            {
                throw new System.ArgumentException("No se ha detectado la contraseña en la cadena de conexión.");
            }

            return (sb.Password);
        }
        /// <summary>
        /// Obtiene un valor establecido en la cadena de conexión.
        /// </summary>
        /// <param name="connectionString">Cadena de conexión a Sql Server.</param>
        /// <param name="key">Palabra clave definida en la cadena de conexión.</param>
        /// <returns>Valor contenido en la cadena de conexión.</returns>
        public static string GetValue(string connectionString, string key)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);
            // Unlike the getters above, a missing key gives "" instead of throwing. Keys the
            // builder does not recognize throw.
            if (sb.ContainsKey(key))
            {
                return (System.Convert.ToString(sb[key]));
            }

            return ("");
        }
        /// <summary>
        /// Establece la contraseña en la cadena de conexión.
        /// </summary>
        /// <param name="connectionString">Cadena de conexión a Sql Server.</param>
        /// <param name="value">Contraseña que se establece en la cadena de conexión.</param>
        internal static string SetPassword(string connectionString, string value)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);
            sb.Password = value;
            // The builder normalizes keyword names and order, so the returned string can differ in
            // form from the input.
            return sb.ConnectionString;
        }
        /// <summary>
        /// Establece un valor en la cadena de conexión.
        /// </summary>
        /// <param name="connectionString">Cadena de conexión a Sql Server.</param>
        /// <param name="key">Palabra clave definida en la cadena de conexión.</param>
        internal static string SetValue(string connectionString, string key, string value)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);
            // The key has to be a keyword SqlConnectionStringBuilder knows, or either branch
            // throws.
            if (sb.ContainsKey(key))
            {
                sb[key] = value;
            }
            else
            {
                sb.Add(key, value);
            }
            return sb.ConnectionString;
        }
    }
}
