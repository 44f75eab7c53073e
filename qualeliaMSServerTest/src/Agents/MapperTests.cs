/*
 * Round-trip tests for the agent/folder mapper: model objects are turned into entities through a
 * GraphMappingContext and back, and helpers check that data survives. The instance-counting
 * helpers walk the entity graph through parents, children and agent sequence links, and count an
 * object only the first time that exact reference is seen. If the counts match the model's counts,
 * the mapper reused one instance per logical object rather than creating copies when it met the
 * same node along several paths.
 */
using qualelia.MS.Server.Agents;
using qualelia.MS.Server.Configuration;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Models.Agents;
using qualelia.MS.Server.Test.Utilities;
using Xunit;
using Xunit.Abstractions;

namespace qualelia.MS.Server.Test.Agents;

public class MapperTests
{
    public MapperTests(ITestOutputHelper output)
    {
        // Console output during these tests goes to a ConsoleConverter built over the xUnit output
        // helper.
        Console.SetOut(new ConsoleConverter(output));
    }

    [Fact]
    public void PersistsAgentEquality()
    {
        var agent = new Models.Agents.Agent
        {
            Id = 1234,
            Host = "Test",
            Mode = Models.Agents.Agent.ConnectionMode.Active,
            AgentId = "TestId",
            Port = 1234,
            Name = "TestName"
        };
        // Both sides of the agent–folder link are set, so the graph has a cycle that the mapper
        // must follow without looping forever.
        agent.Parents.Add(new Folder() {Id = 123, Name = "TestFolder1"});
        agent.Parents[0].Agents.Add(agent);
        
        // A separate context is used for each direction, so the reverse mapping cannot reuse
        // objects cached by the forward one.
        var entity = agent.ToAgentEntity(new GraphMappingContext());
        AgentConfigurationHelpers.AssertAgentEquality(agent, entity); 
        var agent2 = entity.ToAgent(new GraphMappingContext());
        AgentConfigurationHelpers.AssertAgentEquality(agent, agent2); 
    }
    
    /// <summary>
    /// Runs once for each root folder yielded by GetConfigurations.
    /// </summary>
    [Theory]
    [MemberData(nameof(GetConfigurations))]
    public void PersistsFolderEquality(Folder root)
    {
        var entity = root.ToFolderEntity(new GraphMappingContext());

        AgentConfigurationHelpers.AssertFolderEquality(root, entity);

        var folder2 = entity.ToFolder(new GraphMappingContext());
        
        AgentConfigurationHelpers.AssertFolderEquality(root, folder2);
    }

    /// <summary>
    /// Walks upward from an agent through its parent folders. The lists are shared across the whole
    /// walk and act as the visited set.
    /// </summary>
    private void CollectObjectInstances(AgentEntity agent, List<FolderEntity> folderInstances,
        List<AgentEntity> agentInstances, List<AgentSeqNumberEntity> asnInstances)
    {
        // Objects are matched first by Id and then by reference. A second instance with the same
        // Id is therefore still added: two AgentEntity objects with Id 1234 count as 2, not 1,
        // which exposes duplicated mapping.
        var existing = agentInstances.Where(a => a.Id == agent.Id);

        foreach (var existingInstance in existing)
        {
            if(ReferenceEquals(agent, existingInstance))
                return; //this object already encountered, nothing to count here
        }
        
        agentInstances.Add(agent);
        foreach (var parent in agent.Parents)
        {
            CollectObjectInstances(parent, folderInstances, agentInstances,asnInstances);
        }
    }
    
    private void CollectObjectInstances(AgentSeqNumberEntity asn, List<FolderEntity> folderInstances,
        List<AgentEntity> agentInstances, List<AgentSeqNumberEntity> asnInstances)
    {
        // Sequence entities have no single Id here, so the pair of FolderId and AgentId is used as
        // the key.
        var existing = asnInstances.Where(a => a.FolderId == asn.FolderId && a.AgentId == asn.AgentId);

        foreach (var existingInstance in existing)
        {
            if(ReferenceEquals(asn, existingInstance))
                return; //this object already encountered, nothing to count here
        }
        
        asnInstances.Add(asn);
        // A sequence entity links a folder and an agent, so both ends are followed.
        CollectObjectInstances(asn.Folder,folderInstances, agentInstances, asnInstances);
        CollectObjectInstances(asn.Agent, folderInstances, agentInstances, asnInstances);
    }

    private void CollectObjectInstances(FolderEntity folder, List<FolderEntity> folderInstances,
        List<AgentEntity> agentInstances, List<AgentSeqNumberEntity> asnInstances)
    {
        var existing = folderInstances.Where(f => f.Id == folder.Id);

        foreach (var existingInstance in existing)
        {
            if(ReferenceEquals(folder, existingInstance))
                return; //this object already encountered, nothing to count here
        }
        
        folderInstances.Add(folder);

        // The root folder has a null Parent, which ends the upward walk.
        if (folder.Parent != null)
        {
            CollectObjectInstances(folder.Parent, folderInstances, agentInstances, asnInstances);
        }
        
        foreach (var child in folder.Children)
        {
            CollectObjectInstances(child, folderInstances, agentInstances, asnInstances);
        }

        foreach (var agentSequence in folder.Agents)
        {
            CollectObjectInstances(agentSequence, folderInstances, agentInstances, asnInstances);
        }
    }


     (int folderInstances, int agentInstances, int asnInstances) CountObjectInstances(
         FolderEntity folder,
         ref List<FolderEntity>? folderInstances, 
         ref List<AgentEntity>? agentInstances,
         ref List<AgentSeqNumberEntity>? asnInstances)
    {
        // Null lists are replaced with new ones and handed back through ref. A later call that
        // gets the same lists therefore adds to earlier results instead of starting again.
        folderInstances ??= new List<FolderEntity>();
        agentInstances ??= new List<AgentEntity>();
        asnInstances ??= new List<AgentSeqNumberEntity>();
        
        CollectObjectInstances(folder, folderInstances, agentInstances, asnInstances);

        return (folderInstances.Count, agentInstances.Count, asnInstances.Count);
    }
    
    (int folderInstances, int agentInstances, int asnInstances) CountObjectInstances(
        AgentEntity agent,
        ref List<FolderEntity>? folderInstances, 
        ref List<AgentEntity>? agentInstances,
        ref List<AgentSeqNumberEntity>? asnInstances)
    {
        folderInstances ??= new List<FolderEntity>();
        agentInstances ??= new List<AgentEntity>();
        asnInstances ??= new List<AgentSeqNumberEntity>();
        
        CollectObjectInstances(agent, folderInstances, agentInstances, asnInstances);

        return (folderInstances.Count, agentInstances.Count, asnInstances.Count);
    }

    /// <summary>
    /// Each array holds one element, the root folder argument for a theory.
    /// </summary>
    public static IEnumerable<object[]> GetConfigurations()
    {
        yield return new object[] {AgentConfigurationHelpers.CreateConfiguration1()};  
        yield return new object[] {AgentConfigurationHelpers.CreateConfiguration2()};  
        yield return new object[] {AgentConfigurationHelpers.CreateConfiguration3()};  
    }
    
    [Theory]
    [MemberData(nameof(GetConfigurations))]
    public void ReusesObjectInstances(Folder root)
    {
        var agents = new HashSet<Models.Agents.Agent>();
        var folderCount = 0;
        var agentCount = 0;
        var asnCount = 0;
        // The helper returns the expected folder, agent and sequence counts for the model graph.
        AgentConfigurationHelpers.CountConfigurationStats(root, agents, ref folderCount, ref agentCount, ref asnCount);

        // Needs root to have at least one agent.
        var agent1 = root.Agents[0];
        
        List<Folder>? folders = null;
        List<Models.Agents.Agent>? configAgents = null;
        var (oldFolders, oldAgents) = AgentConfigurationHelpers.CountObjectInstances(root, ref folders, ref configAgents);
        
        Assert.Equal(folderCount, oldFolders);
        Assert.Equal(agentCount, oldAgents);

        var mappingContext = new GraphMappingContext();
        var folderEntity = root.ToFolderEntity(mappingContext);
        // The same context is reused, so this agent should map to the entity already created
        // inside folderEntity's graph.
        var agentEntity = agent1.ToAgentEntity(mappingContext);
        
        List<FolderEntity>? folders2 = null;
        List<AgentEntity>? entityAgents = null;
        List<AgentSeqNumberEntity>? asnInstances = null;
        var (oldFolders2, oldAgents2, oldAsns) = CountObjectInstances(folderEntity, ref folders2, ref entityAgents, ref asnInstances);
        // The lists from the previous call are passed in. If the agent entity were a new copy,
        // these totals would rise above those from the folder walk.
        var (oldFolders3, oldAgents3, oldAsns2) = CountObjectInstances(agentEntity, ref folders2, ref entityAgents, ref asnInstances);

        Assert.Equal(oldFolders, oldFolders2);
        Assert.Equal(oldAgents, oldAgents2);
        // Equal totals after both walks show that walking from the agent found no instances the
        // folder walk had missed.
        Assert.Equal(oldFolders, oldFolders3);
        Assert.Equal(oldAgents, oldAgents3);
        Assert.Equal(asnCount, oldAsns);
        Assert.Equal(oldAsns, oldAsns2);

        // A fresh context maps the entities back to models, so reuse is checked in that direction
        // as well.
        var folder2 = folderEntity.ToFolder(new GraphMappingContext());
        
        List<Folder>? folders4 = null;
        List<Models.Agents.Agent>? configAgents2 = null;
        var (foldersCount3, agentsCount3) = AgentConfigurationHelpers.CountObjectInstances(folder2, ref folders4, ref configAgents2);
        // Counts cumulatively with folders4 and configAgents2, just as for the entities above.
        var (foldersCount4, agentsCount4) = AgentConfigurationHelpers.CountObjectInstances(folder2.Agents[0], ref folders4, ref configAgents2);
        
        Assert.Equal(oldFolders, foldersCount3);
        Assert.Equal(oldAgents, agentsCount3);
        Assert.Equal(oldFolders, foldersCount4);
        Assert.Equal(oldAgents, agentsCount4);
    }
}
