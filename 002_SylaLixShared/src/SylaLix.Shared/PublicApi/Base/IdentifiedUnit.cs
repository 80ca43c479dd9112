/*
 * Base type that gives a model a settable Guid identifier.
 */
using System;

namespace SylaLix.Shared.PublicApi.Base
{
    public class IdentifiedUnit
    {
        public Guid Id { get; set; }
    }
}
