/*
 * Contract for an order integration job, with an OnFinalizar event carrying a platform value.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface IPedidoService
    {
        void IntegrarPedidos();

        event Action<PlataformaIntegradorECommerce>? OnFinalizar;
    }
}
