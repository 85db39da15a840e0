/*
 * Contract for syncing stock from the ERP to e-commerce, with a platform-valued OnFinalizar event.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface IEstoqueService
    {
        void SincronizaEstoqueErpParaECommerce();

        event Action<PlataformaIntegradorECommerce>? OnFinalizar;
    }
}
