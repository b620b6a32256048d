/*
 * Declares a list of generatable resources, each an IGeneratedResource entry.
 */
using System.Collections.Generic;

namespace ModCore
{
    public interface IGeneratedResources
    {
        List<IGeneratedResource> Resources { get; }
    }
}
