/*
 * Contract for sending deliveries from the ERP to the integrator, with a platform-valued
 * OnFinalizar event.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface IEntregasErpService
    {
        void IntegrarEntregasErpParaIntegrador();

        event Action<PlataformaIntegradorECommerce>? OnFinalizar;
    }
}
