/*
 * Full Ideris order with customer, delivery address, amounts, line items and payments, plus the
 * nested Item and Payment types.
 */
using System;
using System.Collections.Generic;

namespace MonitorIntegracaoECommerce.Infrastructure.Ideris.DTO
{
    public class PedidoDetalhadoIderisDto
    {
        public int Id { get; set; }
        public string code { get; set; }
        public string orderPackId { get; set; }
        public string marketplaceName { get; set; }
        public int statusId { get; set; }
        public string statusDescription { get; set; }
        /// <summary>
        /// created is a required DateTime, while approved is nullable.
        /// </summary>
        public DateTime created { get; set; }
        public DateTime? approved { get; set; }
        /// <summary>
        /// Unlike created and approved, delivered is kept as a string.
        /// </summary>
        public string delivered { get; set; }
        public string customerFirstName { get; set; }
        public string customerLastName { get; set; }
        public string customerEmail { get; set; }
        public string documentValue { get; set; }
        public string phoneAreaCode { get; set; }
        public string phoneNumber { get; set; }
        public string addressReceiverName { get; set; }
        public string addressReceiverPhone { get; set; }
        public string addressStreet { get; set; }
        public string addressNumber { get; set; }
        public string addressComment { get; set; }
        public string addressZipCode { get; set; }
        public string districtName { get; set; }
        public string cityName { get; set; }
        public string stateName { get; set; }
        public string stateAbbreviation { get; set; }
        /// <summary>
        /// Amounts are decimal, so no floating-point rounding is introduced when the values are
        /// stored.
        /// </summary>
        public decimal totalAmount { get; set; }
        public decimal paidAmount { get; set; }
        public decimal freightAmount { get; set; }
        public decimal interestAmount { get; set; }
        public decimal discount { get; set; }
        public List<Item> items { get; set; }
        public List<Payment> payments { get; set; }

        /// <summary>
        /// Members from here down use PascalCase, unlike the lowercase members above.
        /// FormasDePagamento uses the same Payment type as payments but is a separate list.
        /// </summary>
        public int CodigoCidade { get; set; }
        public int ClienteCodigoSegmento { get; set; }
        public List<Payment> FormasDePagamento { get; set; }
        public decimal ValorFrete { get; set; }
        public int NumeroPedidoERP { get; set; }

        /// <summary>
        /// One order line: SKU, product code, title, quantity and unit price.
        /// </summary>
        public class Item
        {
            public string sku { get; set; }
            public string codeProduct { get; set; }
            public string title { get; set; }
            public int quantity { get; set; }
            public decimal unitPrice { get; set; }
        }

        /// <summary>
        /// One payment. Its lowercase members sit alongside NumeroParcelasPagamento and
        /// CodigoTipoDocumento.
        /// </summary>
        public class Payment
        {
            public string code { get; set; }
            public string type { get; set; }
            public DateTime? approved { get; set; }
            public int installments { get; set; }
            public decimal value { get; set; }
            /// <summary>
            /// Kept as a string, while installments in the same class is an int.
            /// </summary>
            public string NumeroParcelasPagamento { get; set; }
            public int CodigoTipoDocumento { get; set; }
        }
    }
}
