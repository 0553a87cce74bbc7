/*
 * Describes a customer: client id, customer name and number, a workplace id and an optional parent
 * id.
 */
using System;

namespace TelleRo.WebApi.Data.Models.Players
{
    public class CustomerDto
    {
        public Guid ClientId { get; set; }

        public string CustomerName { get; set; }

        public string CustomerNumber { get; set; }

        public Guid CustomerWorkplaceId { get; set; }

        public Guid? CustomerParentId { get; set; }
    }
}
