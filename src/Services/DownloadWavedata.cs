/*
 * Fetches the WaveData column of every row with a given EventTime from a MySQL table and saves the
 * joined bytes as one local file. It returns the byte count, or -1 when the written length
 * differs. The class follows the same connect, read, write and cleanup order as
 * DownloadJsonFile.Download and keeps its own copy of QuoteTableName.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;

namespace Zenrozo.EWS.Client.PageModule.Services
{
    /// <summary>
    /// Wavedata文件下载类
    /// </summary>
    public class DownloadWavedata
    {      
        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="eventTime">主键属性</param>
        /// <param name="savePath">保存文件路径</param>
        /// <param name="saveName">保存的文件名称</param>
        /// <param name="tableName">数据库表名</param>
        /// <returns>返回文件的长度，下载失败返回-1</returns>
        public int Download(string eventTime,string savePath, string saveName, string tableName)
        {
            string connStr = ConfigurationManager.ConnectionStrings["TencetnMySQL"].ConnectionString;
            MySqlConnection RemoteConn = new MySqlConnection(connStr);
            // nameof(eventTime) evaluates to "eventTime", so the placeholder is @eventTime, which
            // matches the parameter added below.
            string query = "select WaveData from " + QuoteTableName(tableName) + " where EventTime=@" + nameof(eventTime);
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
                Comm.Parameters.AddWithValue("@"+nameof(eventTime), eventTime);
                DataReader = Comm.ExecuteReader();//初始化DataReader                                                                                    
                //将二进制流保存到byte数组中            
                List<byte> wds = new List<byte>();
                while (DataReader.Read())
                {
                    byte[] blob = (byte[])DataReader["wavedata"];
                    if (blob.Length == 0)
                    {
                        // An empty blob stops the loop. When no rows match, a zero-byte file is
                        // written and 0 is returned, since 0 equals wds.Count.
                        break;
                    }
                    wds.AddRange(blob);
                }

                // The strings are joined directly, so savePath must end with a separator or the
                // file name runs into the last folder name.
                string fileName = savePath + saveName;
                //如果文件夹不存在则创建文件夹，有则跳过
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                //完成二进制流到文件的转换save文件到本地，第一个参数路径和文件名称，第二个参数存在则覆盖，不存在则创建文件
                int fileLen = -1;
                using (FileStream fs = new FileStream(fileName,FileMode.Create))
                {
                    using (BinaryWriter staysave = new BinaryWriter(fs))
                    {
                        staysave.Write(wds.ToArray());
                        staysave.Flush();
                        // The length is measured after Flush, so it reflects the bytes that were
                        // just written.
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
                // This block runs whether or not an exception was thrown, releasing the reader,
                // then the command, then the connection.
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
                if (RemoteConn!=null)
                {
                    RemoteConn.Close();
                    RemoteConn.Dispose();
                    RemoteConn = null;
                }
            }
        }

        private static string QuoteTableName(string tableName)
        {
            // Splits on dots and backtick-quotes each part, doubling any backtick inside, so
            // "db.wave" becomes `db`.`wave`.
            return string.Join(".", tableName.Split('.').Select(part => "`" + part.Replace("`", "``") + "`"));
        }
    }
}
