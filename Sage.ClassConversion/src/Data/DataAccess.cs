using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Sage.ClassConversion.Data
{
    /// <summary>
    /// Acceso a datos de Sql Server.
    /// </summary>
    public sealed class DataAccess: IDisposable
    {
        #region Miembros privados

        /// <summary>
        /// One connection, one optional transaction and one reusable command per instance; every
        /// command runs on that connection and joins the open transaction, if any.
        /// </summary>
        private string _connectionString = "";
        private int _timeout = 30;
        SqlConnection _connection;
        SqlTransaction _trans;
        SqlCommand _command;
        bool _disposed;

        #endregion

        #region Constructor y Destructor
        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        /// <param name="connectionString">Cadena de conexi?n</param>
        public DataAccess(string connectionString)
        {
            _connectionString = connectionString;
        }
        /// <summary>
        /// Destructor de la clase
        /// </summary>
        ~DataAccess()
        {
            // The finalizer calls the same Dispose, and _disposed makes a second call do nothing.
            Dispose();
        }
        /// <summary>
        /// Cierra la conexi?n con el servidor
        /// </summary>
        public void Dispose()
        {
            if (!(_disposed))
            {
                if ((_trans != null))
                {
                    _trans.Dispose();
                    _trans = null;
                }

                if ((_command != null))
                {
                    _command.Dispose();
                    _command = null;
                }

                if ((_connection != null))
                {
                    try
                    {
                        // Close errors are ignored so the connection is still disposed and
                        // dropped.
                        if ((_connection.State != ConnectionState.Closed))
                        {
                            _connection.Close();
                        }
                    }
                    catch
                    {
                    }
                    _connection.Dispose();
                    _connection = null;
                }
                _disposed = true;
            }
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// Obtiene o establece la cadena de conexión.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return (_connectionString);
            }
            internal set
            {
                // Any change, letter case included (a password may differ only in case), drops the
                // current connection; the next call opens one with the new string.
                if ((string.CompareOrdinal(value, _connectionString) != 0))
                {
                    _connectionString = value;
                    if ((_connection != null))
                    {
                        try
                        {
                            _connection.Close();
                            _connection.Dispose();
                        }
                        catch
                        {
                        }
                        _connection = null;
                    }
                }
            }
        }
        /// <summary>
        /// Obtiene el servidor en que se aloja la base de datos.
        /// </summary>
        public string DataSource
        {
            get
            {
                if ((_connection != null))
                {
                    return (_connection.DataSource);
                }

                // With no connection yet, the server name comes from the stored string and throws
                // ArgumentException if it has none.
                return (ParseConnectionString.GetDataSource(_connectionString));
            }
        }
        /// <summary>
        /// Obtiene la base de datos a la que nos conectamos.
        /// </summary>
        public string Database
        {
            get
            {
                if ((_connection != null))
                {
                    return (_connection.Database);
                }
                SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(_connectionString);
                if (sb.InitialCatalog.Length == 0)
                {
                    throw new ArgumentException("No se ha detectado base de datos en la cadena de conexión.");
                }

                return (sb.InitialCatalog);
            }
        }
        /// <summary>
        /// Obtiene el estado actual de la conexión.
        /// </summary>
        public ConnectionState State
        {
            get
            {
                if ((_connection != null))
                {
                    return (_connection.State);
                }

                return (ConnectionState.Closed);
            }
        }
        /// <summary>
        /// Obtiene o establece el timeout en segundos.
        /// </summary>
        public int Timeout
        {
            get
            {
                return (_timeout);
            }
            set
            {
                // 0 is allowed; for SqlCommand a CommandTimeout of 0 means wait with no limit.
                if ((value < 0))
                {
                    throw new ArgumentException("Debe informar un timeout mayor o igual a 0.");
                }

                _timeout = value;
            }
        }
        #endregion

        #region Metodos internos
        /// <summary>
        /// Abre una nueva conexi?n si no existe.
        /// </summary>
        private void OpenConnection()
        {
            try
            {
                // Opens lazily. The second check reopens a connection left closed, for example
                // after the server closed it.
                if ((_connection == null))
                {
                    _connection = new SqlConnection(_connectionString);
                    _connection.Open();
                }

                if ((_connection.State == ConnectionState.Closed))
                {
                    _connection.Open();
                }
            }
            catch
            {
                // On failure the connection is dropped, so the next call starts from a new
                // SqlConnection rather than a broken one.
                if ((_connection != null))
                {
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;
                }

                throw;
            }
        }
        /// <summary>
        /// Obtiene un objeto para ejecutar uan sentencia Sql.
        /// </summary>
        private SqlCommand GetCommand()
        {
            return (this.GetCommand(string.Empty, CommandType.Text));
        }
        /// <summary>
        /// Obtiene un objeto para ejecutar un comando Sql.
        /// </summary>
        /// <param name="sqlStatement">Sentencia Sql.</param>
        private SqlCommand GetCommand(string sqlStatement)
        {
            return (this.GetCommand(sqlStatement, CommandType.Text));
        }
        /// <summary>
        /// Obtiene un objeto para ejecutar un comando Sql.
        /// </summary>
        /// <param name="sqlStatement">Sentencia Sql.</param>
        /// <param name="commandType">Tipo de instrucción Sql que contiene el stringSQL.</param>
        private SqlCommand GetCommand(string sqlStatement, CommandType commandType)
        {
            this.OpenConnection();
            try
            {
                // The single command object is reused, so a previous caller's command text,
                // transaction and parameters are all replaced here.
                if ((_command == null))
                {
                    _command = new SqlCommand();
                }

                _command.Connection = _connection;
                _command.Transaction = _trans;
                _command.CommandText = sqlStatement;
                _command.CommandType = commandType;
                _command.CommandTimeout = _timeout;
                // Parameters are cleared every time; parameters added for one call never carry
                // into the next.
                _command.Parameters.Clear();
            }
            catch
            {
                if ((_command != null))
                {
                    _command.Dispose();
                    _command = null;
                }

                throw;
            }

            return (_command);
        }
        /// <summary>
        /// Obtiene un objeto para rellenar un dataset.
        /// </summary>
        /// <param name="sqlStatement">Instrucción Sql.</param>
        private SqlDataAdapter GetAdapter(string sqlStatement)
        {
            return (this.GetAdapter(sqlStatement, _timeout));
        }
        /// <summary>
        /// Obtiene un objeto para rellenar un dataset.
        /// </summary>
        /// <param name="sqlStatement">Instrucción Sql.</param>
        private SqlDataAdapter GetAdapter(string sqlStatement, int timeout)
        {
            this.OpenConnection();
            // Like GetCommand, the adapter command joins the open transaction, if any.
            SqlCommand cmd = new SqlCommand(sqlStatement, _connection);
            cmd.Transaction = _trans;
            cmd.CommandTimeout = timeout;
            SqlDataAdapter da = new SqlDataAdapter(cmd);

            return (da);
        }
        #endregion

        #region Metodos publicos
        /// <summary>
        /// Ejecuta una instrucción Sql y no devuelve resultados.
        /// </summary>
        /// <param name="sqlStatement">Instrucción Sql.</param>
        public int ExecuteNonQuery(string sqlStatement)
        {
            try
            {
                // Añadimos GO en el caso de que no esté informado en el parámetro sqlStatement
                // pues de lo contrario no se ejecutará la última sentencia.
                sqlStatement += "\nGO\n \nGO";
                string sqlCommand = "";
                int rowsAffected = 0;

                // Las líneas que contengan solo la palabra GO se asumirá que es una separac?n de sentencias y
                // se ejecutan independientemente, de lo contrario se incluyen en sqlCommand para ejecutarlo.
                foreach (string line in sqlStatement.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if ((line.ToUpperInvariant().Trim() == "GO"))
                    {
                        if ((sqlCommand.Length > 0))
                        {
                            SqlCommand cmd = this.GetCommand(sqlCommand);
                            // Only the row count of the last batch is returned. Blank lines and
                            // tab-only lines are left out of each batch.
                            rowsAffected = cmd.ExecuteNonQuery();
                            sqlCommand = "";
                        }
                    }
                    else
                    {
                        if ((line.Replace("\t", " ").Trim().Length > 0))
                        {
                            sqlCommand += line + "\n";
                        }
                    }
                }

                return (rowsAffected);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Ejecuta una instrucción Sql y obtiene un SqlDataReader para acceder a sus resultados.
        /// </summary>
        /// <param name="sqlStatement">Instrucción Sql.</param>
        /// <remarks>Es responsabilidad de quien invoca este método cerrar el SqlDataReader con el método Close() cuando acabe su uso.</remarks>
        public SqlDataReader ExecuteReader(string sqlStatement)
        {
            SqlDataReader reader = null;
            try
            {
                SqlCommand cmd = this.GetCommand(sqlStatement);

                reader = cmd.ExecuteReader();
            }
            catch
            {
                if ((reader != null))
                {
                    reader.Dispose();
                    reader = null;
                }

                throw;
            }

            return (reader);
        }
        /// <summary>
        /// Ejecuta una instrucción Sql y devuelve el resultado en forma de objeto.
        /// </summary>
        /// <param name="sqlStatement">Instrucción Sql.</param>
        public object ExecuteScalar(string sqlStatement)
        {
            try
            {
                SqlCommand cmd = this.GetCommand(sqlStatement);

                return (cmd.ExecuteScalar());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Ejecuta una instrucción Sql y devuelve los resultados en un DataSet.
        /// </summary>
        /// <param name="sqlStatement">Instrucción Sql.</param>
        public DataSet Execute(string sqlStatement)
        {
            // -1 means use the Timeout property; a value of 0 or more overrides it for this call
            // only.
            return (this.Execute(sqlStatement, -1));
        }
        /// <summary>
        /// Ejecuta una instrucción Sql y devuelve los resultados en un DataSet.
        /// </summary>
        /// <param name="sqlStatement">Instrucción Sql.</param>
        /// <param name="timeout">Tiempo en segundos de espera de finalización de la instrucción sql, anulando el informado en la propiedad Timeout.</param>
        public DataSet Execute(string sqlStatement, int timeout)
        {
            SqlDataAdapter da = null;
            DataSet result = new DataSet();
            try
            {
                if ((timeout < 0))
                {
                    da = this.GetAdapter(sqlStatement);
                }
                else
                {
                    da = this.GetAdapter(sqlStatement, timeout);
                }

                da.Fill(result);
                da.Dispose();
                da = null;
            }
            catch
            {
                if ((da != null))
                {
                    da.Dispose();
                    da = null;
                }
                result = null;
                throw;
            }

            return (result);
        }
        #endregion

        #region Transacciones
        /// <summary>
        /// Inicia una transacción sobre la ???nica conexión actual.
        /// </summary>
        public void BeginTransaction()
        {
            this.OpenConnection();

            if ((_connection != null))
            {
                // Only one transaction is held; calling this again replaces _trans without
                // committing or rolling back the previous one.
                _trans = _connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
            }
        }
        /// <summary>
        /// Finaliza la transacción iniciada desde esta conexión, confirmando los datos al origen.
        /// </summary>
        public void CommitTransaction()
        {
            if ((_trans != null))
            {
                _trans.Commit();
                _trans.Dispose();
                _trans = null;
            }
        }
        /// <summary>
        /// Cancela la transacción iniciada desde esta conexión.
        /// </summary>
        public void RollbackTransaction()
        {
            if ((_trans != null))
            {
                _trans.Rollback();
                _trans.Dispose();
                _trans = null;
            }
        }
        #endregion

        #region Procedimientos almacenados
        /// <summary>
        /// Ejecuta un store procedure.
        /// </summary>
        /// <param name="name">Nombre del procedimiento almacenado.</param>
        public void ExecuteStoreProcedure(string name, System.Data.SqlClient.SqlParameter[] parameters)
        {
            ExecuteStoreProcedure(name, parameters, false);
        }
        /// <summary>
        /// Ejecuta un store procedure.
        /// </summary>
        /// <param name="name">Nombre del procedimiento almacenado.</param>
        /// <param name="returnValues">Cuando se espera que se devuelvan valores el procedimiento.</param>
        public SqlDataReader ExecuteStoreProcedure(string name, System.Data.SqlClient.SqlParameter[] parameters, bool returnValues)
        {
            SqlDataReader drSql = null;
            try
            {
                SqlCommand cmd = this.GetCommand(name, CommandType.StoredProcedure);
                if ((parameters != null))
                {
                    foreach (SqlParameter parameter in parameters)
                    {
                        cmd.Parameters.Add(parameter);
                    }
                }

                // With returnValues the caller gets an open reader and must close it; otherwise
                // output parameters are filled and null is returned.
                if ((returnValues == true))
                {
                    cmd.UpdatedRowSource = UpdateRowSource.Both;
                    drSql = cmd.ExecuteReader();
                }
                else
                {
                    cmd.UpdatedRowSource = UpdateRowSource.OutputParameters;
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                if ((drSql != null))
                {
                    drSql.Close();
                    drSql = null;
                }

                throw;
            }

            return (drSql);
        }
        #endregion

        /// <summary>
        /// Obtiene el nombre de tabla que hay informado en la clausula FROM una consulta SQL.
        /// </summary>
        /// <param name="sqlStatement">instruci?n SQL desde la qie obtener la tabla.</param>
        /// <returns>Nombre de la tabla informada en la clausula FROM.</returns>
        internal string GetTableName(string sqlStatement)
        {
            string tableName = "";
            // Takes the word-character name after FROM and its schema prefix, if any, such as
            // "dbo.Clientes"; names in brackets do not match, and the result is "".
            Match match = Regex.Match(sqlStatement, @"\s+FROM\s+(?<Table>(\w+\.)?\w+)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                tableName = match.Groups["Table"].Value;
            }
            return tableName;
        }
        /// <summary>
        /// Obtiene un DataSet con el esquema de una tabla.
        /// </summary>
        /// <param name="tableName">Nombre de la tabla de la que obtener los datos.
        /// </param>
        /// <returns>DataSet con dataTables con metadatos.</returns>
        public DataSet GetTableSchema(string tableName)
        {
            DataSet dataSet = new DataSet();
            this.GetTableSchema("SELECT * FROM " + tableName, dataSet);
            return (dataSet);
        }
        /// <summary>
        /// Obtiene el esquema de una consulta Sql.
        /// </summary>
        /// <param name="sqlStatement">Instrucción Sql que define la estructura.
        /// </param>
        ///  <param name="dataSet">DataSet donde se devuelven la estructura.</param>
        private void GetTableSchema(string sqlStatement, DataSet dataSet)
        {
            SqlDataAdapter adapter = null;
            DataSet informationSchemaDs = new DataSet();
            try
            {
                string tableName = this.GetTableName(sqlStatement);

                adapter = this.GetAdapter(sqlStatement);
                adapter.FillSchema(dataSet, SchemaType.Source);

                // intentamos obtener los defaults de la tabla si la consulta es directa de la tabla (no es un join).
                if (tableName.Length > 0)
                {
                    // Defaults are looked up only when a table name was found. The adapter's
                    // command is reused for the INFORMATION_SCHEMA query.
                    // La tabla del DataSet se nombra sin esquema; OBJECT_ID resuelve el nombre como
                    // la consulta anterior, así no se leen columnas de otra tabla con el mismo nombre.
                    dataSet.Tables[0].TableName = tableName.Substring(tableName.IndexOf('.') + 1);
                    adapter.SelectCommand.CommandText =
                        "SELECT * FROM INFORMATION_SCHEMA.COLUMNS " +
                        "WHERE OBJECT_ID(QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) = OBJECT_ID(@TableName) AND COLUMN_DEFAULT IS NOT NULL";
                    adapter.SelectCommand.Parameters.AddWithValue("@TableName", tableName);

                    adapter.Fill(informationSchemaDs);

                    if (informationSchemaDs.Tables.Count > 0)
                    {
                        if (informationSchemaDs.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in informationSchemaDs.Tables[0].Rows)
                            {
                                string columnName = (string)(row["COLUMN_NAME"]);

                                // The indexer returns null when the column is not in the SELECT
                                // result, and the next line would then throw.
                                DataColumn dataSetColumn = dataSet.Tables[0].Columns[columnName];
                                if ((dataSetColumn.DefaultValue == null) || (dataSetColumn.DefaultValue == System.DBNull.Value))
                                {
                                    string defaultValue = (string)(row["COLUMN_DEFAULT"]);
                                    // SQL Server stores defaults wrapped in parentheses. The three
                                    // steps strip them in turn: "((0))" gives "0", "('abc')" gives
                                    // "abc".
                                    if ((defaultValue.StartsWith("((")) && (defaultValue.EndsWith("))")))
                                    {
                                        defaultValue = defaultValue.Substring(2, defaultValue.Length - 4);
                                    }
                                    if ((defaultValue.StartsWith("(")) && (defaultValue.EndsWith(")")))
                                    {
                                        defaultValue = defaultValue.Substring(1, defaultValue.Length - 2);
                                    }
                                    if ((defaultValue.StartsWith("'")) && (defaultValue.EndsWith("'")))
                                    {
                                        defaultValue = defaultValue.Substring(1, defaultValue.Length - 2);
                                    }
                                    dataSetColumn.ExtendedProperties.Add("DefaultValue", defaultValue);
                                }
                                // DATA_TYPE is stored even when the column already had a default.
                                dataSetColumn.ExtendedProperties.Add("DataType", row["DATA_TYPE"]);

                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if ((adapter != null))
                {
                    adapter.Dispose();
                }
            }
        }
        /// <summary>
        /// Muesta los errores que se produzcan en una instrucción SQL.
        /// </summary>
        /// <param name="e">Objeto SqlException.</param>
        public static string ShowErrors(SqlException e)
        {
            string errorText = "";
            int index = 0;
            foreach (SqlError err in e.Errors)
            {
                // Errors are numbered from 1 in the order SqlException lists them.
                errorText += "Error #" + (index += 1) + "\n" + "Source provider: " + err.Source
                    + "\n" + "Error number: " + err.Number + "\n" + "Error state: " + err.State
                    + "\n" + "Error class: " + err.Class + "\n" + "Server: " + err.Server + "\n" + "Message: " + err.Message + "\n"
                    + "Procedure: " + err.Procedure + "\n" + "LineNumber: " + err.LineNumber + "\n";
            }
            return (errorText);
        }

    }
}
