/*
 * Fetches the JsonFile column of every row that matches an EventTime in a MySQL table and writes
 * the joined bytes to a local file. Download and DownloadAsync follow the same path. Each opens a
 * connection from the TencetnMySQL connection string and runs a parameterised SELECT. It gathers
 * blobs until the rows end or an empty blob appears, creates the target directory if needed and
 * writes the file. It then returns the byte count, or -1 when the file length differs. Only the
 * table name is spliced into the SQL text, and QuoteTableName backtick-quotes it first.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Zenrozo.EWS.Client.PageModule.Services
{
    public class DownloadJsonFile
    {
        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="eventTime">主键属性</param>
        /// <param name="savePath">保存文件路径</param>
        /// <param name="saveName">保存的文件名称</param>
        /// <param name="tableName">数据库表名</param>
        /// <returns>返回文件的长度，下载失败返回-1</returns>
        public int Download(string eventTime, string savePath, string saveName, string tableName)
        {
            // If the TencetnMySQL entry is missing, ConnectionStrings returns null, so this line
            // throws NullReferenceException before any connection opens.
            string connStr = ConfigurationManager.ConnectionStrings["TencetnMySQL"].ConnectionString;
            MySqlConnection RemoteConn = new MySqlConnection(connStr);
            // EventTime is passed as the @eventTime parameter rather than placed in the SQL text;
            // tableName is the only value concatenated into it.
            string query = "select JsonFile from " + QuoteTableName(tableName) + " where EventTime=@eventTime";
            MySqlCommand Comm = new MySqlCommand(query, RemoteConn);

            MySqlDataReader DataReader = null;

            try
            {
                //打开mysql连接
                if (RemoteConn.State != ConnectionState.Open)
                {
                    RemoteConn.Open();
                }

                //设置命令参数
                Comm.Parameters.AddWithValue("@eventTime", eventTime);
                DataReader = Comm.ExecuteReader();//初始化DataReader                                                                                    
                                                 //将二进制流保存到byte数组中            
                List<byte> wds = new List<byte>();
                while (DataReader.Read())
                {
                    // A NULL JsonFile value comes back as DBNull, and this cast then throws
                    // InvalidCastException.
                    byte[] blob = (byte[])DataReader["JsonFile"];
                    if (blob.Length == 0)
                    {
                        // An empty blob ends the loop, so later rows are not read even if they
                        // hold data. With no matching rows, wds stays empty, a zero-byte file is
                        // written and 0 is returned.
                        break;
                    }
                    wds.AddRange(blob);
                }

                // The two strings are joined directly, so savePath needs its own trailing
                // separator. For example, C:\data plus a.json gives C:\dataa.json.
                string fileName = savePath + saveName;
                //如果文件夹不存在则创建文件夹，有则跳过
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                //完成二进制流到文件的转换save文件到本地，第一个参数路径和文件名称，第二个参数存在则覆盖，不存在则创建文件
                int fileLen = -1;
                // FileMode.Create replaces any existing file with the same name.
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    using (BinaryWriter staysave = new BinaryWriter(fs))
                    {
                        staysave.Write(wds.ToArray());
                        staysave.Flush();
                        // The length is read after Flush, so the bytes just written are counted.
                        // FileInfo looks the path up again while the stream is still open.
                        fileLen = (int)new FileInfo(fileName).Length;
                    }
                }

                //判断下载后的文件大小和从数据库读取到的二进制流是否一至，如果一至则返回文件的长度，如果不一致则返回-1
                return fileLen == wds.Count ? wds.Count : -1;
            }
            catch (Exception ex)
            {
                //进行异常处理
                throw ex;
            }
            finally
            {
                // Cleanup runs on both success and failure, releasing the reader first, then the
                // command, then the connection.
                if (DataReader != null)
                {
                    DataReader.Dispose();
                    DataReader = null;
                }
                if (Comm != null)
                {
                    Comm.Dispose();
                    Comm = null;
                }
                if (RemoteConn != null)
                {
                    RemoteConn.Close();
                    RemoteConn.Dispose();
                    RemoteConn = null;
                }
            }
        }

        /// <summary>
        /// 文件下载异步
        /// </summary>
        /// <param name="eventTime">主键属性</param>
        /// <param name="savePath">保存文件路径</param>
        /// <param name="saveName">保存的文件名称</param>
        /// <param name="tableName">数据库表名</param>
        /// <returns></returns>
        public async static Task<int> DownloadAsync(string eventTime, string savePath, string saveName, string tableName)
        {
            string connStr = ConfigurationManager.ConnectionStrings["TencetnMySQL"].ConnectionString;
            // The using blocks dispose the connection and the command on every exit path, so no
            // finally block is needed here.
            using (MySqlConnection RemoteConn = new MySqlConnection(connStr))
            {
                string query = "SELECT JsonFile FROM " + QuoteTableName(tableName) + " WHERE EventTime=@eventTime";

                using (MySqlCommand Comm = new MySqlCommand(query, RemoteConn))
                {
                    try
                    {
                        //打开mysql连接
                        await RemoteConn.OpenAsync();

                        //设置命令参数
                        Comm.Parameters.AddWithValue("@eventTime", eventTime);

                        using (DbDataReader DataReader = await Comm.ExecuteReaderAsync())
                        {
                            //将二进制流保存到byte数组中            
                            List<byte> wds = new List<byte>();
                            // As in Download, an empty blob stops reading, and a NULL value makes
                            // the byte[] cast throw.
                            while (await DataReader.ReadAsync())
                            {
                                byte[] blob = (byte[])DataReader["JsonFile"];
                                if (blob.Length == 0)
                                {
                                    break;
                                }
                                wds.AddRange(blob);
                            }

                            // Path.Combine adds a separator when savePath lacks one, so "C:\data"
                            // and "a.json" give "C:\data\a.json".
                            string jsonPath = Path.Combine(savePath,saveName);
                            //如果文件夹不存在则创建文件夹，有则跳过
                            if (!Directory.Exists(savePath))
                            {
                                Directory.CreateDirectory(savePath);
                            }

                            //完成二进制流到文件的转换save文件到本地，第一个参数路径和文件名称，第二个参数存在则覆盖，不存在则创建文件
                            int len = -1;
                            // The final true requests asynchronous I/O, so WriteAsync does not
                            // block a thread. FileMode.Create overwrites an existing file.
                            using (FileStream fs = new FileStream(jsonPath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
                            {
                                await fs.WriteAsync(wds.ToArray(), 0, wds.Count);
                                // The length is taken from the still-open stream, which already
                                // includes the bytes written by WriteAsync.
                                len = (int)fs.Length;
                            }

                            //判断下载后的文件大小和从数据库读取到的二进制流是否一至，如果一至则返回文件的长度，如果不一致则返回-1
                            return len == wds.Count ? wds.Count : -1;
                        }
                    }
                    catch (Exception)
                    {
                        // Rethrows with the original stack trace, and the enclosing using blocks
                        // still dispose the command and the connection.
                        throw;
                    }
                }
            }
        }

        private static string QuoteTableName(string tableName)
        {
            // Each dot-separated part is wrapped in backticks, with any backtick inside it
            // doubled, so "db.events" becomes `db`.`events`. A null tableName throws.
            return string.Join(".", tableName.Split('.').Select(part => "`" + part.Replace("`", "``") + "`"));
        }
    }
}
