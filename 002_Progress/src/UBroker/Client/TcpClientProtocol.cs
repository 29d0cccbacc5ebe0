/*
 * Manages a single TCP connection to an application server for the NetworkClientProtocol base.
 * openConnection builds a ProTcpClient from the connection info, choosing the address family with
 * getIpAddressFamily and taking the connect timeout from the session properties, and it refuses to
 * open while a socket is already held. closeConnection disposes that socket and calls
 * resetConnection to restore the connection fields; release and the finalizer close forcibly and
 * also drop the logger and session properties. The SocketTimeout property can be changed at run
 * time, and the new value is applied to the live socket's receive timeout.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Specialized;
using Progress.Common.Extra;
using Progress.UBroker.Util;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;

namespace Progress.UBroker.Client
{
   /// <summary>
   ///  TCP socket based client network protocol.
   /// </summary>
   /// 
   #region .cs
   public class TcpClientProtocol : NetworkClientProtocol, INetworkProtocol
   {
      public TcpClientProtocol() : base()
      {
      }

      public override void setDynamicProtocolProperty(String propertyName, String propertyValue)
      {
         base.setDynamicProtocolProperty(propertyName, propertyValue);
         // The base class has already handled the value by this point; the property name is
         // compared case-insensitively by upper-casing both sides.
         if (propertyName.ToUpper().Equals("PROGRESS.Session.SocketTimeout".ToUpper()))
         {
            if (null != propertyValue && propertyValue.Length > 0)
            {
               try
               {
                  int ptimeout = int.Parse(propertyValue);
                  // The timeout is applied only to a socket that already exists, so a value set
                  // before openConnection does not reach the socket through this branch.
                  if (null != m_appServerSocket)
                  {
                     m_appServerSocket.ReceiveTimeout = ptimeout;
                  }
               }
               catch (Exception ex)
               {
                  // A non-numeric value makes int.Parse throw; the error is logged and the
                  // existing timeout stays in place.
                  m_loggingObj.LogMsgln(m_loggingDest, 5, false, "Error setting property valrivia.tcp.sotimeout: " + ex.Message);
               }
            }
         }
      }

      /// <summary>
      /// Any exception from release is swallowed, because an exception escaping on the finalizer
      /// thread would terminate the process.
      /// </summary>
      ~TcpClientProtocol()
      {
         try
         {
            release();
         }
         catch (System.Exception)
         {
            // gracefully handle the exception.
         }
      }

      /// @see com.PSMO.appserver_client.INetworkProtocol#open(broker.master)
      public override void init(Open4GL.DynamicAPI.IPoolProps protocolOptions,
         Logger loggingObject, int loggingDestination)
      {
         base.init(protocolOptions, loggingObject, loggingDestination);
      }

      public override void release()
      {
         closeConnection(true);
         // release closes with forceClose set to true, so a failure while disposing is ignored
         // before these references are cleared.
         m_loggingObj = null;
         m_sessionProperties = null;
      }

      public override void openConnection(SocketConnectionInfoEx connectInfo, int progressServerType,
         NameValueCollection connectionOptions, object userId, String password)
      {
         if (m_appServerSocket == null)
         {
            if (connectInfo == null)
            {
               NullReferenceException exc = new NullReferenceException("Cannot " +
                  "initialize " + "with a null Socket Connection Information");
               m_loggingObj.LogStackTrace(m_loggingDest,
                  1, true, "", exc);
               m_trace.print(exc, 1);
               throw exc;
            }
            try
            {
               if (!m_loggingObj.ignore(5))
               {
                  m_loggingObj.LogMsgln(m_loggingDest, 5, false, "Creating new Socket connection...");
               }
               
               // A missing ConnectionTimeout leaves connTimeout at 0; a non-numeric value throws
               // from int.Parse, and the outer catch rethrows it with the socket left null.
               string connTimeStr = m_sessionProperties.GetStringProperty("PROGRESS.Session.ConnectionTimeout");
               int connTimeout = 0;
               if (connTimeStr != null)
               {
                  connTimeout = int.Parse(connTimeStr);
               }
               try
               {
                  // A host given as an IP literal skips DNS. A host name is resolved here, and a
                  // lookup failure is traced and rethrown in the same way as a connect failure.
                  AddressFamily family = getIpAddressFamily(connectInfo.Host);
                  m_appServerSocket = new ProTcpClient(connectInfo.Host, connectInfo.Port,
                     connTimeout, connectInfo.TcpKeepAliveTime, connectInfo.TcpKeepAliveInterval, family);
               }
               catch (Exception e)
               {
                  m_trace.print("Exception type is:" + e.GetType().ToString());
                  m_trace.print("Error code is:" + e.HResult);
                  m_trace.print("Error message is:" + e.Message);
                  throw e;

               }
            }
            catch (Exception e)
            {
               // ensure m_appServerSocket is null, so that subsequent connections will
               // succeed.
               m_appServerSocket = null;
               throw e;
            }
            // The server type is recorded only after the socket has been created successfully.
            m_progressServerType = progressServerType;
         }
         else
         {
            // Opening is refused while m_appServerSocket is set; closeConnection or
            // resetConnection must clear it first.
            NetworkProtocolException newexc = new NetworkProtocolException(10,
               "TCP", "A connection is already established");
            m_loggingObj.LogStackTrace(m_loggingDest,
               1, true, "", newexc);
            m_trace.print(newexc, 1);
            throw newexc;
         }
      } // open

      private AddressFamily getIpAddressFamily(String host)
      {
         IPAddress ipAddress;
         bool isIpAddress = false;
         isIpAddress = IPAddress.TryParse(host, out ipAddress);
         if(isIpAddress)
         {
           return ipAddress.AddressFamily;
         }
         IPHostEntry hostEntry = Dns.GetHostEntry(host);
         int listLen = hostEntry.AddressList.Length;

         if (listLen == 1) //if IP v6 is disabled then length of AddressList will be one
         {
               if (hostEntry.AddressList[0].AddressFamily.ToString() == ProtocolFamily.InterNetworkV6.ToString())
               return AddressFamily.InterNetworkV6;
            else
            return AddressFamily.InterNetwork;
         }
         else
            // if AddressList length is more than one then IP v6 is enabled
            return AddressFamily.InterNetwork;

      }

      /// @see com.PSMO.appserver_client.INetworkProtocol#open(broker.master)
      public override void closeConnection(bool forceClose)
      {
         if (m_appServerSocket != null)
         {
            try
            {
               if (m_appServerSocket != null)
               {
                  ((ProTcpClient)m_appServerSocket).Dispose(true);
               }
            }
            catch (System.Exception e)
            {
               // With forceClose false, a dispose failure is rethrown before resetConnection runs,
               // so the socket reference stays set and a later openConnection is refused.
               if (!forceClose)
                  throw e;
            }
            resetConnection();
         } //if	
      } // closeConnection

      public override void resetConnection()
      {
         // Clearing the socket is what lets openConnection create a new one; the other three
         // fields return to fixed starting values.
         m_appServerSocket = null;
         m_endPointType = 0;
         m_protocolType = 1;
         m_progressServerType = 2;
      }

   }
   #endregion .cs
}
