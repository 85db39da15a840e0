/*
 * Pairs a worker thread with the Guid it was started under, so GerenciadorThreads can tell whether
 * the stored uuid has changed since that run.
 */
using MonitorIntegracaoECommerce.Enums;
using System;
using System.Threading;

namespace MonitorIntegracaoECommerce.ThreadManager
{
    public class ThreadMonitor
    {
        public TipoIntegracao TipoIntegracao { get; set; }
        public PlataformaIntegradorECommerce Plataforma { get; set; }
        public Thread Thread { get; set; }
        public Guid Guid { get; set; }
    }
}
