/*
 * Builds small in-memory folder and agent graphs for tests and compares them with each other or
 * with database entities. The CreateConfiguration methods keep both sides of each link in step (a
 * folder's Children and Agents, a child's Parent and an agent's Parents), and configurations 2, 3
 * and 4 start from CreateConfiguration1 and rewire it. The flatten, collect and count helpers walk
 * those graphs and remember what they have visited, so shared agents and back links are not
 * followed twice. The Assert helpers recurse through children and agents, so the order of the
 * Children and Agents lists is part of what a test checks.
 */
using System.Collections.Generic;
using System.Linq;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Models.Agents;
using qualelia.MS.Server.Test.Utilities;
using Xunit;

namespace qualelia.MS.Server.Test.Agents
{
    internal class AgentConfigurationHelpers
    {
        /// <summary>
        /// One Agent instance is shared by every folder that lists it, so Agent1 ends with three
        /// Parents (root, A, A1) and Agent3 with two (root, B).
        /// </summary>
        internal static Folder CreateConfiguration1()
        {
            // Folder  -*- Agent

            /*
               *ROOT_FOLDER*            -*- Agent1, Agent2, Agent3
                    /   \
                  A       B             A  -*- Agent1, Agent2
                  |                     B  -*- Agent3
                  A1                    A1 -*- Agent1
            */

            Folder root = new() {Id = 1, Name = "*ROOT_FOLDER*"};
            // Folder and agent Ids overlap (-2 and -3 are used by both kinds), so any lookup by Id
            // has to stay within one kind.
            Folder A = new() {Id = -2, Name = "A", Parent = root};
            Folder B = new() {Id = -3, Name = "B", Parent = root};
            root.Children.Add(A);
            root.Children.Add(B);
            Folder A1 = new() {Id = -4, Name = "A1", Parent = A};
            A.Children.Add(A1);
            Agent Agent1 = new() {Id = -1, Name = "Agent1", Host = "addr1"};
            Agent Agent2 = new() {Id = -2, Name = "Agent2", Host = "addr2"};
            Agent Agent3 = new() {Id = -3, Name = "Agent3", Host = "addr3"};
            root.Agents.Add(Agent1);
            root.Agents.Add(Agent2);
            root.Agents.Add(Agent3);
            Agent1.Parents.Add(root);
            Agent2.Parents.Add(root);
            Agent3.Parents.Add(root);
            A.Agents.Add(Agent1);
            A.Agents.Add(Agent2);
            Agent1.Parents.Add(A);
            Agent2.Parents.Add(A);
            A1.Agents.Add(Agent1);
            Agent1.Parents.Add(A1);
            B.Agents.Add(Agent3);
            Agent3.Parents.Add(B);
            return root;
        }

        /// <summary>
        /// After this runs, root.Children is C, A, B and the agents are Agent1..Agent3 plus Agent4
        /// (Id -11); D lists Agent3 then Agent2, and E is the former A1 instance (Id -4) moved
        /// under C.
        /// </summary>
        internal static Folder CreateConfiguration2()
        {
            /*
               *ROOT_FOLDER*            -*- Agent1, Agent2, Agent3
                /   |   \
               C    A    B              A -*- Agent1, Agent2
              / \                       B -*- Agent3
             D   E                      D -*- Agent3, Agent2
                                        E -*- Agent1, Agent4
             */
            Folder root = CreateConfiguration1();
            Folder D = new() {Id = -10, Name = "D"};
            // root.Agents[2] is Agent3 and root.Agents[1] is Agent2, so D's list is in reverse Id
            // order.
            D.Agents.Add(root.Agents[2]);
            // D.Agents[0] is the agent just added, so this adds the back link from that agent to
            // D.
            D.Agents[0].Parents.Add(D);
            D.Agents.Add(root.Agents[1]);
            D.Agents[1].Parents.Add(D);
            Folder C = new() {Id = -9, Name = "C"};
            C.Children.Add(D);
            D.Parent = C;
            // root.Children[0] is still A here because C is only inserted at index 0 further down.
            Folder E = root.Children[0].Children[0];
            C.Children.Add(E);
            E.Parent = C;
            // Just do a rename to make sorting by Name != sorting by Id
            root.Children[0].Children.Clear();
            E.Name = "E";
            Agent Agent4 = new() {Id = -11, Name = "Agent 4", Host = "addr4"};
            E.Agents.Add(Agent4);
            Agent4.Parents.Add(E);
            root.Children.Insert(0, C);
            C.Parent = root;
            return root;
        }

        /// <summary>
        /// Leaves Agent1 and Agent2 with only root as a parent and Agent3 with root and B.
        /// </summary>
        internal static Folder CreateConfiguration3()
        {
            /*
               *ROOT_FOLDER*            -*- Agent1, Agent2, Agent3
                     |
                     B                  B -*- Agent3
             */
            Folder root = CreateConfiguration1();
            Folder A = root.Children[0];
            // A1 must be read before A.Children is cleared a few lines below.
            Folder A1 = A.Children[0];
            // The loop edits each agent's Parents, not A.Agents, and A.Agents is cleared only
            // after the loop, so the list being enumerated is not changed during it.
            foreach (Agent agent in A.Agents)
            {
                agent.Parents.Remove(A);
            }
            A.Agents.Clear();
            A.Parent = null;
            A.Children.Clear();
            root.Children.Remove(A);
            foreach (Agent agent in A1.Agents)
            {
                agent.Parents.Remove(A1);
            }
            A1.Parent = null;
            A1.Agents.Clear();
            A1.Children.Clear();
            return root;
        }

        /// <summary>
        /// Afterwards Agent1 has Parents A and A1, Agent2 has A, and Agent3 has B, while root keeps
        /// both children.
        /// </summary>
        internal static Folder CreateConfiguration4()
        {
            // Same as 1 except with the agents in root removed
            Folder root = CreateConfiguration1();
            // root.Agents is cleared only after this loop so the list being enumerated is not
            // changed while it runs.
            foreach (Agent agent in root.Agents)
            {
                agent.Parents.Remove(root);
            }
            root.Agents.Clear();
            return root;
        }

        /// <summary>
        /// Unlike the other configurations, the agent is created with Mode set to WAN.
        /// </summary>
        internal static Folder CreateConfigurationWithHostAddress(string address)
        {
            Folder root = new() {Id = 1, Name = "*ROOT_FOLDER*"};
            Agent a = new() {Id = -1, Name = "Agent1", Mode = Agent.ConnectionMode.WAN, Host = address};
            root.Agents.Add(a);
            a.Parents.Add(root);
            return root;
        }

        private static Folder CreateConfigurationForbiddenLanPort(string host)
        {
            // Host determines whether the host is local or not (LAN vs WAN). See IsLocalAddress() in AgentServiceHelpers
            Folder root = CreateConfigurationWithHostAddress(host);
            // The port is the WanPort setting from the mockup configuration, parsed as an int;
            // int.Parse throws if that value is missing or not numeric.
            root.Agents[0].Port = int.Parse(MockupConfigurationFactory.CreateConfiguration()["WanPort"]);
            return root;
        }

        internal static Folder CreateConfigurationLocalForbiddenLanPort()
        {
            return CreateConfigurationForbiddenLanPort("localhost");
        }

        internal static Folder CreateConfigurationRemoteForbiddenLanPort()
        {
            return CreateConfigurationForbiddenLanPort("***THIS_IS_NOT_A_LOCAL_HOST***");
        }

        /// <summary>
        /// The hosts come from the caller, so passing the same string twice yields two agents with
        /// the same Host.
        /// </summary>
        internal static Folder CreateConfigurationDuplicateHostAddresses(string address1, string address2)
        {
            Folder root = new() {Id = 1, Name = "*ROOT_FOLDER*"};
            Agent a1 = new() {Id = -1, Name = "Agent1", Host = address1};
            root.Agents.Add(a1);
            a1.Parents.Add(root);
            Agent a2 = new() {Id = -2, Name = "Agent2", Host = address2};
            root.Agents.Add(a2);
            a2.Parents.Add(root);
            return root;
        }

        /// <summary>
        /// Depth-first: a folder is added before its subtree and its agents after it. For
        /// configuration 1 this yields folders root, A, A1, B and agents Agent1, Agent2, Agent3,
        /// since A1 contributes Agent1 before A contributes Agent2.
        /// </summary>
        private static void FlattenFolder(Folder folder, ref List<Folder> folders, ref List<Agent> agents)
        {
            // Only Children are followed, never Parent, so this guard only matters when the same
            // folder appears in more than one Children list.
            if (folders.Contains(folder)) return;
            folders.Add(folder);
            foreach (Folder childFolder in folder.Children)
            {
                FlattenFolder(childFolder, ref folders, ref agents);
            }
            foreach (Agent agent in folder.Agents)
            {
                if (!agents.Contains(agent)) agents.Add(agent);
            }
        }

        /// <summary>
        /// A null root returns (null, null), not empty lists.
        /// </summary>
        internal static (List<Folder> folders, List<Agent> agents) FlattenConfiguration(Folder root)
        {
            if (root == null) return (null, null);
            List<Folder> folders = [];
            List<Agent> agents = [];
            FlattenFolder(root, ref folders, ref agents);
            return (folders, agents);
        }

        /// <summary>
        /// Mode is compared through ToString because the two sides use different types, so the enum
        /// names must match. Parents are matched through the link rows' FolderId, and the count
        /// check stops extra link rows from passing.
        /// </summary>
        internal static void AssertAgentEquality(Agent agent, AgentEntity agentEntity)
        {
            Assert.Equal(agent.Id, agentEntity.Id);
            Assert.Equal(agent.Host, agentEntity.Host);
            Assert.Equal(agent.Mode.ToString(), agentEntity.Mode.ToString());
            Assert.Equal(agent.AgentId, agentEntity.AgentId);
            Assert.Equal(agent.Name, agentEntity.Name);
            Assert.Equal(agent.Alias, agentEntity.Alias);
            Assert.Equal(agent.Port, agentEntity.Port);
            Assert.Equal(agent.Parents.Count, agentEntity.Parents.Count);
            foreach (Folder parent in agent.Parents)
            {
                // Parents twice the same is already verified in
                // AgentConfigurationHelpers.AssertFolderEquality(folder, folderEntity) so we need to have count check plus Contains check.
                Assert.Contains(agentEntity.Parents, asn => asn.FolderId == parent.Id);
            }
        }

        /// <summary>
        /// Unlike the entity overload, Alias is not compared here; each parent is matched by Id
        /// only, so the parent folders themselves are not compared.
        /// </summary>
        internal static void AssertAgentEquality(Agent agent1, Agent agent2)
        {
            Assert.Equal(agent1.Id, agent2.Id);
            Assert.Equal(agent1.Host, agent2.Host);
            Assert.Equal(agent1.Mode, agent2.Mode);
            Assert.Equal(agent1.AgentId, agent2.AgentId);
            Assert.Equal(agent1.Name, agent2.Name);
            Assert.Equal(agent1.Port, agent2.Port);
            Assert.Equal(agent1.Parents.Count, agent2.Parents.Count);
            foreach (Folder parent in agent1.Parents)
            {
                // Parents twice the same is already verified in
                // AgentConfigurationHelpers.AssertFolderEquality(folder, folderEntity) so we need to have count check plus Contains check.
                Assert.Contains(agent2.Parents, f => f.Id == parent.Id);
            }
        }

        /// <summary>
        /// Children are looked up by Id, and their position is checked through ParentSeqNumber
        /// instead. For configuration 2 the root's children C, A, B must carry 0, 1, 2. On the
        /// entity, Parent and ParentId are only checked to agree with each other; whether they
        /// point to the right folder is not checked here.
        /// </summary>
        internal static void AssertFolderEquality(Folder folder, FolderEntity folderEntity)
        {
            Assert.Equal(folder.Id, folderEntity.Id);
            Assert.Equal(folder.Name, folderEntity.Name);

            if (folder.Parent == null)
            {
                Assert.Null(folderEntity.Parent);
                Assert.Null(folderEntity.ParentId);
            }
            else
            {
                Assert.NotNull(folderEntity.Parent);
                Assert.NotNull(folderEntity.ParentId);
                Assert.Equal(folderEntity.ParentId, folderEntity.Parent.Id);
            }

            Assert.Equal(folder.Children.Count, folderEntity.Children.Count);
            for (int i = 0; i < folder.Children.Count; i++)
            {
                // FirstOrDefault gives null when no entity child has this Id, which the next
                // assertion turns into a failure.
                FolderEntity childFolderEntity = folderEntity.Children.FirstOrDefault(f => f.Id == folder.Children[i].Id);
                Assert.NotNull(childFolderEntity);
                Assert.Equal(i, childFolderEntity.ParentSeqNumber);
                AssertFolderEquality(folder.Children[i], childFolderEntity);
            }

            Assert.Equal(folder.Agents.Count, folderEntity.Agents.Count);
            for (int i = 0; i < folder.Agents.Count; i++)
            {
                // Each agent placement is a link row with its own SequenceNumber, so the same
                // agent can sit at different positions in different folders.
                AgentSeqNumberEntity agentSeqNumberEntity = folderEntity.Agents.FirstOrDefault(asn => asn.AgentId == folder.Agents[i].Id);
                Assert.NotNull(agentSeqNumberEntity);
                Assert.Equal(i, agentSeqNumberEntity.SequenceNumber);
                Assert.Equal(agentSeqNumberEntity.FolderId, folder.Id);
                Assert.Equal(agentSeqNumberEntity.Folder.Id, folder.Id);
                Assert.Equal(agentSeqNumberEntity.AgentId, agentSeqNumberEntity.Agent.Id);
                // Agent comparison only checks parent Ids, so this does not recurse back into
                // folders.
                AssertAgentEquality(folder.Agents[i], agentSeqNumberEntity.Agent);
            }
        }

        /// <summary>
        /// Children and agents are compared by position here, so both graphs must list them in the
        /// same order. Parents are compared by Id only, which keeps the recursion from climbing
        /// back up.
        /// </summary>
        internal static void AssertFolderEquality(Folder folder1, Folder folder2)
        {
            // AgentId and ParentSeqNumber is part of AgentEntity and FolderEntity respectively (not Agent and Folder)
            Assert.Equal(folder1.Id, folder2.Id);
            Assert.Equal(folder1.Name, folder2.Name);
            if (folder1.Parent == null)
                Assert.Null(folder2.Parent);
            else
            {
                Assert.NotNull(folder2.Parent);
                Assert.Equal(folder1.Parent.Id, folder2.Parent.Id);
            }

            Assert.Equal(folder1.Children.Count, folder2.Children.Count);
            for (int i = 0; i < folder1.Children.Count; i++)
            {
                AssertFolderEquality(folder1.Children[i], folder2.Children[i]);
            }

            Assert.Equal(folder1.Agents.Count, folder2.Agents.Count);
            for (int i = 0; i < folder1.Agents.Count; i++)
            {
                AssertAgentEquality(folder1.Agents[i], folder2.Agents[i]);
            }
        }

        /// <summary>
        /// Counts object instances, not Ids: two distinct objects with the same Id are both
        /// recorded, so a count above the number of distinct Ids shows duplicated copies.
        /// </summary>
        private static void CollectObjectInstances(Agent agent, List<Folder> folderInstances, List<Agent> agentInstances)
        {
            // Check if already added
            IEnumerable<Agent> agentsWithId = agentInstances.Where(a => a.Id == agent.Id);
            // Already added
            foreach (Agent existingAgent in agentsWithId)
            {
                // Reference identity is used so that two separate objects with equal Ids are never
                // merged.
                if (ReferenceEquals(agent, existingAgent))
                    return;
            }

            // Add instance to list of references
            agentInstances.Add(agent);

            // Recursively call on each parent
            foreach (Folder folder in agent.Parents)
            {
                CollectObjectInstances(folder, folderInstances, agentInstances);
            }
        }

        /// <summary>
        /// Follows Parent, Children and Agents, and the agent overload follows Parents, so starting
        /// from any node reaches the whole connected graph.
        /// </summary>
        private static void CollectObjectInstances(Folder folder, List<Folder> folderInstances, List<Agent> agentInstances)
        {
            // Check if already added
            IEnumerable<Folder> foldersWithId = folderInstances.Where(f => f.Id == folder.Id);
            // Already added
            foreach (Folder existingFolder in foldersWithId)
            {
                if (ReferenceEquals(folder, existingFolder))
                    return;
            }

            // Add instance to list of references
            folderInstances.Add(folder);

            // Recursively call on parent, children and agents
            if (folder.Parent != null)
            {
                // This folder was recorded before these calls, so back links from child to Parent
                // or from agent to Parents stop at the identity check instead of looping.
                CollectObjectInstances(folder.Parent, folderInstances, agentInstances);
            }
            foreach (Folder childFolder in folder.Children)
            {
                CollectObjectInstances(childFolder, folderInstances, agentInstances);
            }
            foreach (Agent agent in folder.Agents)
            {
                CollectObjectInstances(agent, folderInstances, agentInstances);
            }
        }

        /// <summary>
        /// Null lists are replaced with new ones and handed back through ref. Passing lists that
        /// already hold instances adds to them, and those instances are not counted again. For
        /// configuration 1 starting at root this returns (4, 3).
        /// </summary>
        internal static (int folderInstances, int agentInstances) CountObjectInstances(Folder folder, ref List<Folder> folderInstances, ref List<Agent> agentInstances)
        {
            folderInstances ??= [];
            agentInstances ??= [];

            CollectObjectInstances(folder, folderInstances, agentInstances);

            return (folderInstances.Count, agentInstances.Count);
        }

        /// <summary>
        /// Starting from an agent climbs through its Parents and then reaches the rest of the
        /// graph. From Agent3 in configuration 1 it also returns (4, 3).
        /// </summary>
        internal static (int folderInstances, int agentInstances) CountObjectInstances(Agent agent, ref List<Folder> folderInstances, ref List<Agent> agentInstances)
        {
            folderInstances ??= [];
            agentInstances ??= [];

            CollectObjectInstances(agent, folderInstances, agentInstances);

            return (folderInstances.Count, agentInstances.Count);
        }

        /// <summary>
        /// Walks down through Children only, and adds to the counters without resetting them, so
        /// the caller sets their start values. For configuration 1 from 0 it gives 4 folders, 3
        /// agents and 7 agent references (3+2+1+1). For configuration 2 it gives 6, 4 and 10.
        /// </summary>
        internal static void CountConfigurationStats(Folder folder, HashSet<Agent> agents, ref int folderCount, ref int agentCount, ref int agentRefCount)
        {
            folderCount++;

            foreach (Agent agent in folder.Agents)
            {
                // The HashSet is shared across the recursion, so agentCount counts each distinct
                // agent once while agentRefCount below counts every placement.
                if (!agents.Contains(agent))
                {
                    agents.Add(agent);
                    agentCount++;
                }
            }
            agentRefCount += folder.Agents.Count;

            foreach (Folder child in folder.Children)
            {
                CountConfigurationStats(child, agents, ref folderCount, ref agentCount, ref agentRefCount);
            }
        }
    }
}
