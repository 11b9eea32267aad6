/*
 * Holds the state of one download and stores it as a text file in the user directory, named after
 * the download's file name. The URI constructor probes the server with a one-byte range request to
 * learn the total length and whether ranges are honoured. If a data file of the same name exists,
 * it then either asks the user or picks a "(n)" suffixed name. The string constructor reads the
 * file back line by line in the order SaveDownloadInfo writes it and, on any failure, deletes the
 * data file and the partial file. DownloadFile updates the counters during a transfer and calls
 * SaveDownloadInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using UDManager;
using System.Net;
using System.IO;

namespace UDManager
{
    /// <summary>
    /// Clasa care controleaza informatiile despre download
    /// </summary>
    public class DownloadInfo
    {
        #region Date Membru
            /// <summary>
            /// Folder that holds the partial file, named FileName plus the unfinished-download
            /// extension.
            /// </summary>
            private string strTmpFolder;
            private string strDlLocation;
            private string strFileName;
            private Uri uriAbsoluteDLAddress;
            /// <summary>
            /// Total bytes, or -1 when the server gave no length.
            /// </summary>
            private long lngFileLength;
            private long lngDldedData;
            private int intTimeElapsed;
            /// <summary>
            /// Milliseconds the receive loop sleeps between polls, taken from the priority's
            /// numeric value.
            /// </summary>
            private int intDlSpeedDelay;

            /// <summary>
            /// True only when the probe got a 206 Partial Content reply.
            /// </summary>
            private bool bolCanDlResume;
        #endregion

        #region Proprietati
            /// <summary>
            /// Last URI segment, possibly with a "(n)" suffix; it also names the data file.
            /// </summary>
            public string FileName    { get { return strFileName; } }
            public Uri AddressToFile
            {
                get 
                { 
                    return uriAbsoluteDLAddress; 
                }
            }
            public long DownloadedData
            {
                get 
                {
                    return lngDldedData; 
                }
                set
                {
                    lngDldedData = value;
                }
            }
            public long FileLength
            {
                get
                {
                    return lngFileLength;
                }
                set
                {
                    lngFileLength = value;
                }
            }
            public int DownloadSpeedDelay
            {
                get
                {
                    return intDlSpeedDelay;
                }
                set
                {
                    intDlSpeedDelay = value;
                }
            }
            public bool CanResumeDownload
            {
                get
                {
                    return bolCanDlResume;
                }
            }
            public string DownloadDirectory
            {
                get 
                {
                    return strDlLocation; 
                }
            }
            public string TempDirectory
            {
                get
                {
                    return strTmpFolder;
                }
            }
            public int ElapsedTime
            {
                get
                {
                    return intTimeElapsed;
                }
                set
                {
                    intTimeElapsed = value;
                }
            }
        #endregion

        #region Metode Publice
            /// <summary>
            /// Leaves every field at its default; SaveDownloadInfo on such an instance throws,
            /// because FileName is null.
            /// </summary>
            public DownloadInfo()
            {
            }
            public DownloadInfo(Uri dlAddress, Settings.DownloadPriority priority, string strDlLocatLocal)
            {
                this.strTmpFolder = Settings.strTempFolder;

                this.strDlLocation = strDlLocatLocal;

                this.uriAbsoluteDLAddress = dlAddress;

                // For a path ending in "/files/setup.exe", the last segment and file name is
                // "setup.exe".
                this.strFileName = dlAddress.Segments[dlAddress.Segments.Length - 1];
                this.lngDldedData = 0;
                this.intTimeElapsed = 0;

                // The network probe runs before any file checks, so an unreachable server throws
                // before anything is read or renamed.
                incarcaDateHttp(dlAddress 
                                                , ref bolCanDlResume 
                                                , ref lngFileLength);
                this.intDlSpeedDelay = (int)priority;
                if(isDataFilePresent(dlAddress.Segments[dlAddress.Segments.Length - 1]))
                {
                    // Both names come from the same last segment, so the comparison in effect
                    // tests directory and length; a saved file that fails to parse is deleted and
                    // the exception propagates.
                    if (Compare(new DownloadInfo(dlAddress.Segments[dlAddress.Segments.Length - 1], false)))
                    {
                        // OK keeps the download under a suffixed name, while Cancel aborts it with
                        // an exception.
                        if (System.Windows.Forms.MessageBox.Show(Settings.GetStringResx("UDManager_DlInfo_mes1_bod"), "Present",
                            System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk)
                            == System.Windows.Forms.DialogResult.OK)
                            {
                                incrementDataFileContor(ref strFileName);

                            }
                        else
                        {
                            throw new Exception("Abort Download");
                        }
                    }
                    else
                    {
                        // Same name but a different directory or length: the new download gets a
                        // suffixed name without asking.
                        incrementDataFileContor(ref strFileName);
                    }
                }
            }
            /// <summary>
            /// Daca un fisier exista deja, ii sporeste contorul prin editarile continute in ref string fileToDl
            /// </summary>
            /// <param name="fileToDl">Fisierul care exista (cu edtaril)</param>
            private void incrementDataFileContor(ref string fileToDl)
            {
                int intDotPos = fileToDl.LastIndexOf('.');
                if (intDotPos < 0) intDotPos = fileToDl.Length;
                string strFileExt = fileToDl.Substring(intDotPos);
                fileToDl = fileToDl.Substring(0, intDotPos);
                short shContor = 2;

                while (isDataFilePresent(fileToDl + "(" + shContor.ToString() + ")" + strFileExt))
                {
                    shContor++;
                }

                fileToDl += "(" + shContor.ToString() + ")" + strFileExt;
            }
            /// <summary>
            /// The path is the user directory, a backslash, the name and the data-file extension.
            /// </summary>
            private bool isDataFilePresent(string file)
            {
                if (File.Exists(Settings.strUserDir + "\\" + file + Settings.fileExtension))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Compare DownloadInfo instance with DownloadInfo() toCompareTo
            /// </summary>
            /// <param name="toCompareTo">Instance of DownloadInfo() to compare with</param>
            /// <returns></returns>
            public bool Compare(DownloadInfo toCompareTo)
            {
                if (DownloadDirectory != toCompareTo.DownloadDirectory || FileName != toCompareTo.FileName || FileLength != toCompareTo.FileLength) return false;
                else return true;
            }
            /// <summary>
            /// Lines are read in the order SaveDownloadInfo writes them, so changing one method's
            /// order requires changing the other's.
            /// </summary>
            public DownloadInfo(string strFileToResume, bool checkAuthenticity)
            {
                    StreamReader srFisDate = new StreamReader(Settings.strUserDir + "\\" + strFileToResume + Settings.fileExtension);
                    try
                    {
                        // The first line is the header marker and is skipped.
                        srFisDate.ReadLine();
                        strTmpFolder = srFisDate.ReadLine();
                        strDlLocation = srFisDate.ReadLine();
                        uriAbsoluteDLAddress = new Uri(srFisDate.ReadLine());
                        lngDldedData = long.Parse(srFisDate.ReadLine());
                        bolCanDlResume = bool.Parse(srFisDate.ReadLine());
                        lngFileLength = long.Parse(srFisDate.ReadLine());
                        intDlSpeedDelay = int.Parse(srFisDate.ReadLine());
                        intTimeElapsed = int.Parse(srFisDate.ReadLine());
                    
                        // The name comes from the argument, not from the file, so a renamed data
                        // file takes its new name.
                        strFileName = strFileToResume;
                        // The check runs only when the partial file exists; a missing partial file
                        // passes, while a size that differs from the stored count throws into the
                        // catch below.
                        if (checkAuthenticity)
                            if (File.Exists(this.TempDirectory + @"\" + this.FileName + Settings.unfinishedDlExtension) &&
                                File.Exists(Settings.strUserDir + "\\" + strFileToResume + Settings.fileExtension))
                            {
                                FileInfo fiInfo = new FileInfo(this.TempDirectory + @"\" + this.FileName + Settings.unfinishedDlExtension);
                                if (fiInfo.Length != this.DownloadedData) throw new Exception();
                            }

                    }
                    catch (Exception ex)
                    {
                            // Any parse or size failure deletes the data file and the partial
                            // file, then throws a resource message followed by the file name.
                            strFileName = strFileToResume;
                            srFisDate.Close();
                        File.Delete(Settings.strUserDir + "\\" + strFileToResume + Settings.fileExtension);
                            if (File.Exists(this.TempDirectory + @"\" + this.FileName + Settings.unfinishedDlExtension))
                                File.Delete(this.TempDirectory + @"\" + this.FileName + Settings.unfinishedDlExtension);
                            throw new Exception (Settings.GetStringResx("UDManager_DownloadInfo_mes1a") + "\r\n" +
                                FileName);

                    }
                    finally
                    {
                        // The reader was already closed in the catch; closing it again here is
                        // harmless.
                        if(srFisDate != null)    srFisDate.Close();
                    }
                    // The download directory is created only after a successful load.
                    if (!Directory.Exists(strDlLocation))
                    {
                        Directory.CreateDirectory(strDlLocation);
                    }
            }
            
            /// <summary>
            /// Overwrites the data file with nine lines: the marker, then the fields in the order
            /// the reading constructor expects.
            /// </summary>
            public void SaveDownloadInfo()
            {
                try
                {
                    if (FileName == null)
                    {
                        throw new Exception("FileName cannot be null in DownloadInfo!");
                    }
                    StreamWriter swInfo = new StreamWriter(Settings.strUserDir + @"\" + FileName + Settings.fileExtension);
                    swInfo.WriteLine("[DownloadInfo-File.DO NOT DELETE!]");
                    swInfo.WriteLine(strTmpFolder);
                    swInfo.WriteLine(strDlLocation);
                    // AbsoluteUri is written so that the reading constructor can rebuild it with
                    // new Uri.
                    swInfo.WriteLine(uriAbsoluteDLAddress.AbsoluteUri);
                    swInfo.WriteLine(lngDldedData);
                    swInfo.WriteLine(bolCanDlResume);
                    swInfo.WriteLine(lngFileLength);
                    swInfo.WriteLine(intDlSpeedDelay);
                    swInfo.WriteLine(intTimeElapsed);

                    swInfo.Close();

                }
                catch (Exception ex)
                {
                    // Only the message is kept; the original exception type is replaced.
                    throw new Exception(ex.Message);
                }
            }
        #endregion
           
        #region Metode Private
            /// <summary>
            /// Example: AddRange(0, 0) asks for byte 0 only; a 206 reply with "Content-Range: bytes
            /// 0-0/12345" gives a length of 12345, taken from after the last '/'.
            /// </summary>
            private void incarcaDateHttp(Uri DlAddress, ref bool bolCanResume, ref long lngFileLength)
            {
                string strTemp;
                HttpWebRequest hwrRequest = (HttpWebRequest)WebRequest.Create(DlAddress);
                hwrRequest.KeepAlive = true;
                hwrRequest.AddRange(0, 0); //trimite request pt primu octet pentru a vedea dimensiunea totala si ca sa imi spuna daca pot sa fac resume
                HttpWebResponse hwrResponse = (HttpWebResponse)hwrRequest.GetResponse();

                if (hwrResponse.StatusCode == HttpStatusCode.PartialContent)
                {
                    strTemp = hwrResponse.Headers.Get("Content-Range");
                    lngFileLength = long.Parse(strTemp.Substring(strTemp.LastIndexOf('/') + 1));
                }
                else
                {
                    // With a 200 reply, the length is the Content-Length, which the library
                    // reports as -1 when the header is absent.
                    lngFileLength = hwrResponse.ContentLength;
                }
                
                // Only a 206 shows that ranges are honoured: a 200 sends the whole file again.
                if (hwrResponse.StatusCode == HttpStatusCode.PartialContent)
                {
                    bolCanResume = true;
                }
                else
                {
                    bolCanResume = false;
                }
                // Frees the connection: an open response holds one of the host's two.
                hwrResponse.Close();
            }
            /// <summary>
            /// Logs in anonymously: sends USER, requires reply 331 or 230, then sends PASS with the
            /// same name.
            /// </summary>
            private void incarcaDateFTP(Uri DlAddress, ref bool bolCanResume, ref long lngFileLength)
            {
                Socket FTPSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                FTPSocket.Connect(DlAddress.Host, DlAddress.Port);

                string strLogin = "anonymous";

                FTPSocket.Send(System.Text.Encoding.ASCII.GetBytes("USER " + strLogin));

                string strReceiveResponse = FtpResponse(FTPSocket);

                // An FTP reply starts with a three-digit code; its text begins at index 4, after
                // the separator.
                string strCodeResponse = strReceiveResponse.Substring(0, 3);

                short intCodeResponse = short.Parse(strCodeResponse);

                if (intCodeResponse != 331 && intCodeResponse != 230)
                {
                    throw new Exception(strReceiveResponse.Substring(4));
                }

                FTPSocket.Send(System.Text.Encoding.ASCII.GetBytes("PASS " + strLogin));
            }
            /// <summary>
            /// Returns the bytes pending at the moment of the call, decoded as ASCII.
            /// </summary>
            private string FtpResponse(Socket sckDate)
            {
                byte[] bytResponseBuffer = new byte[sckDate.Available];
                sckDate.Receive(bytResponseBuffer);
                return System.Text.Encoding.ASCII.GetString(bytResponseBuffer);
            }
        #endregion
    }
}
