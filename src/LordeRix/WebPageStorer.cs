/*
 * Keeps a local copy of a web page in the app's persistent data folder. On the first update, when
 * no local file exists, it copies the bundled file from streaming assets. It then starts an
 * asynchronous download from the remote URL that overwrites the local file. When the local file
 * already exists, the update starts only the download.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace LordeRix {
    public class WebPageStorer
    {
        string m_pageName = string.Empty;
        string m_remoteURL = string.Empty;
        string m_fileName = string.Empty;
        string m_localPath = string.Empty;

        public WebPageStorer(string in_pageName, string in_remoteURL, string in_saveFileName)
        {
            m_pageName = in_pageName;
            m_remoteURL = in_remoteURL;
            m_fileName = in_saveFileName;
            m_localPath = Application.persistentDataPath + @"/" + m_fileName;

            // ServicePointManager's validation callback is process-wide, so each new instance
            // replaces the callback for every HTTPS request in the app.
            SetupCertificates();
        }


        void SetupCertificates()
        {
            //Only accept certificates that pass validation when loading the page.
            ServicePointManager.ServerCertificateValidationCallback =
                new RemoteCertificateValidationCallback(
                (sender, certificate, chain, SSLPolicyErrors) => {
                            return SSLPolicyErrors == SslPolicyErrors.None;
                        });
        }

        public void Update()
        {
            // Every call starts a new download.
            CopyDefaultPage();
        }

        void CopyDefaultPage()
        {            
            if(!File.Exists(m_localPath))
            {
                string source = Application.streamingAssetsPath + @"/" + m_fileName;

                LoadInitialFile(source);
            }
            else
            {
                RefreshPage();
            }
        }

        void LoadInitialFile(string in_path)
        {
            WWW requester = new WWW(in_path);

            // Spins on the calling thread until the request finishes, blocking that thread for the
            // whole load.
            while (!requester.isDone)
            {
                // Wait for the webpage to load
            }

            if (string.IsNullOrEmpty(requester.error))
            {
                try
                {
                    // A failed write is ignored, and the remote refresh below still runs.
                    File.WriteAllBytes(m_localPath, requester.bytes);
                }
                catch(Exception)
                {
                }
            }

            RefreshPage();
        }

        void RefreshPage()
        {
            WebClient m_webclient = new WebClient();
            m_webclient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadFileCompleted);

            // For example, m_remoteURL "base" and m_pageName "page" give "base/page".
            string webURL = string.Format("{0}/{1}", m_remoteURL, m_pageName);

            // A malformed URL starts no download and reports nothing.
            if (Uri.IsWellFormedUriString(webURL, UriKind.RelativeOrAbsolute))
            {
                m_webclient.DownloadFileAsync(new Uri(webURL), m_localPath);
            }
        }

        void DownloadFileCompleted(object in_sender, System.ComponentModel.AsyncCompletedEventArgs in_e)
        {
        }
    }
}
