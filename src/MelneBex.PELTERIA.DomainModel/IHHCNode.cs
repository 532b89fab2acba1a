/*
 * Nodes expose a PELTERIANodeType and text, both skipped by Newtonsoft.Json serialization.
 */
using Newtonsoft.Json;


namespace MelneBex.PELTERIA.DomainModel
{
    public interface IHHCNode
    {
        [JsonIgnore]
        PELTERIANodeType NodeType { get; }
        [JsonIgnore]
        string NodeText { get; }
    }
}
