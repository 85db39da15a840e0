/*
 * One pending state update that GerenciadorThreads queues when an integration finishes. It names
 * the integration and platform, the new Guid to store, and an optional success timestamp.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.ThreadManager
{
    public class GravacaoXmlInput
    {
        public TipoIntegracao TipoIntegracao { get; set; }
        public PlataformaIntegradorECommerce Plataforma { get; set; }
        public bool AtualizarExecucaoComSucesso { get; set; }
        public DateTime DataExecucaoComSucesso { get; set; }
        public Guid Guid { get; set; }

        /// <summary>
        /// Builds the state key; for example, Pedido with Ideris gives "Pedido[Ideris]".
        /// </summary>
        public string GetTipoIntegracaoPlataforma()
        {
            return $"{TipoIntegracao}[{Plataforma}]";
        }
    }
}
