/*
 * Contract for bringing deliveries from the integrator into the ERP, with a platform-valued
 * OnFinalizar event.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface IEntregasIntegradorService
    {
        void IntegrarEntregasIntegradorParaErp();

        event Action<PlataformaIntegradorECommerce>? OnFinalizar;
    }
}
