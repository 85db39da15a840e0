/*
 * Contract for an order-status integration job, with a platform-valued OnFinalizar event.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface ISituacaoPedidoService
    {
        void IntegrarSituacaoPedidos();

        event Action<PlataformaIntegradorECommerce>? OnFinalizar;
    }
}
