// The project's extension methods (LongTermContractListVC imports this namespace; none are used yet).
namespace ExtensionMethods
{
}
