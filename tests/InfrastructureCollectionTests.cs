/*
 * Checks the infrastructure caches and collections through a few small types: a Node that raises
 * events when its parent or group changes, a Tree that owns nodes through a parent-bound
 * collection, a disposable with no cleanup, and a cache decorator that counts Get calls. The tests
 * cover loading, expiry, invalidation and statistics of caches, how parent-bound and grouping
 * collections follow membership and group changes, how a repository drops disposed elements, and
 * index arithmetic of a multidimensional array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Peldevio.Infrastructure.Caching;
using Peldevio.Infrastructure.Collections;
using Peldevio.Infrastructure.IO.Networking.Utilities;
using Peldevio.Infrastructure.Patterns.Disposal;
using Peldevio.Infrastructure.Utilities;
using Xunit;

namespace Peldevio.Tests
{
    public class Node : IChild<Tree>, IGroupable<string>
    {
        private Tree _parent;
        private string _group;

        /// <summary>
        /// Starting with an empty delegate lets the setters raise the events without a null check
        /// when nothing subscribes.
        /// </summary>
        public event EventHandler<DeltaEventArgs<Tree>> ParentChanged = delegate { };
        public event EventHandler<DeltaEventArgs<string>> GroupChanged = delegate { };

        public Tree Parent
        {
            get { return _parent; }
            // The old value is kept before assignment so the event carries both; it fires even
            // when the new value equals the old one.
            set { var old = _parent; _parent = value; ParentChanged(this, new DeltaEventArgs<Tree>(old, value)); }
        }

        public string Group
        {
            get { return _group; }
            set { var old = _group; _group = value; GroupChanged(this, new DeltaEventArgs<string>(old, value)); }
        }
    }

    public class Tree : IParent<Node>
    {
        /// <summary>
        /// The collection is given the tree itself, which is how adding a node can set the node's
        /// Parent to this tree.
        /// </summary>
        public Tree() { Nodes = new ParentBoundCollection<Node, Tree>(this); }
        public ParentBoundCollection<Node, Tree> Nodes { get; private set; }
        public IEnumerable<Node> Children { get { return Nodes; } }
    }

    /// <summary>
    /// A disposable with no cleanup of its own, for tests where only disposal tracking and disposal
    /// events matter.
    /// </summary>
    internal sealed class Tracked : AbstractDisposable
    {
        protected override void Dispose(bool managed) { }
    }

    internal sealed class CountingCache : AbstractCacheDecorator<string, string>
    {
        public int Gets;
        public CountingCache(ICache<string, string> inner) : base(inner) { }
        /// <summary>
        /// The increment runs before delegating, so a Get that ends in UnmappedKeyException is
        /// counted too.
        /// </summary>
        public override string Get(string key) { Gets++; return base.Get(key); }
        protected override void Dispose(bool managed) { }
    }

    public class InfrastructureCollectionTests
    {
        [Fact]
        public void LoadingCacheLoadsOnceAndAgainAfterExpiry()
        {
            var loads = 0;
            var cache = new DnsCache(TimeSpan.FromMilliseconds(200), host => IPAddress.Parse("10.0.0." + ++loads));
            Assert.Equal("10.0.0.1", cache.Get("Host").ToString());
            Assert.Equal("10.0.0.1", cache.Get("host").ToString());
            // 300 ms outlasts the 200 ms lifetime, so the next Get reloads and the success count
            // reaches 2.
            Thread.Sleep(300);
            Assert.Equal("10.0.0.2", cache.Get("HOST").ToString());
            Assert.Equal(2, cache.Statistics.LoadSuccessCount);
        }

        [Fact]
        public void ConcurrentCacheKeepsItsDocumentedRules()
        {
            var cache = new CountingCache(new ConcurrentCache<string, string>());
            cache.Add("a", "1");
            Assert.Throws<AlreadyExistsException>(() => cache.Add("a", "2"));
            Assert.Equal("1", cache.Get("a"));
            // Misses on Get and Invalidate throw instead of returning a default, and they are not
            // counted as evictions.
            Assert.Throws<UnmappedKeyException>(() => cache.Get("b"));
            Assert.Throws<UnmappedKeyException>(() => cache.Invalidate("b"));
            Assert.Equal(0, cache.Statistics.EvictionCount);
            cache.Invalidate("a");
            Assert.Equal(1, cache.Statistics.EvictionCount);
            // Two Gets: the successful one for a and the failed one for b; the Invalidate calls do
            // not pass through this override.
            Assert.Equal(2, cache.Gets);

            cache.Add("c", "3");
            cache.InvalidateAll();
            Assert.Equal(0, cache.Count);
            // InvalidateAll resets the statistics as well as the entries, so even the earlier
            // eviction count of 1 returns to zero.
            Assert.Equal(new CacheStatistics(0, 0, 0, 0, TimeSpan.Zero, 0), cache.Statistics);
        }

        [Fact]
        public void ExpiringPolicyInvalidatesOnlyExpiredEntries()
        {
            var cache = new ConcurrentCache<string, string>(CachePolicies.ExpireAfter<string>(TimeSpan.FromMilliseconds(100)));
            cache.Add("old", "1");
            Thread.Sleep(200);
            cache.Add("new", "2");
            // Entries are dropped by age only when InvalidateByPolicy runs; old is about 200 ms
            // old against a 100 ms limit and goes, new stays.
            cache.InvalidateByPolicy();
            Assert.Equal(new[] { "new" }, cache.Select(reference => reference.Key).ToArray());
        }

        [Fact]
        public void ParentBoundCollectionSetsAndClearsParents()
        {
            var tree = new Tree();
            Node a = new Node(), b = new Node();
            tree.Nodes.Add(a);
            tree.Nodes.Add(b);
            Assert.Same(tree, a.Parent);
            // Both Remove and Clear set the parent of the nodes they take out back to null.
            tree.Nodes.Remove(a);
            Assert.Null(a.Parent);
            tree.Nodes.Clear();
            Assert.Null(b.Parent);
        }

        [Fact]
        public void GroupingCollectionFollowsGroupChangesUntilCleared()
        {
            var collection = new GroupingCollection<Node, string>();
            var node = new Node { Group = "x" };
            collection.Add(node);
            // The collection re-files a member when its GroupChanged event fires, so lookups by
            // the new group find it.
            node.Group = "y";
            Assert.Empty(collection.EnumerateByGroupId("x"));
            Assert.Same(node, collection.EnumerateByGroupId("y").Single());

            // After Clear the collection no longer follows the node, so changing to z does not
            // bring it back.
            collection.Clear();
            node.Group = "z";
            Assert.Empty(collection.EnumerateByGroupId("z"));
        }

        [Fact]
        public void RepositoryForgetsDisposedElements()
        {
            var repository = new Repository<Tracked>();
            var first = new Tracked();
            // Track returns the repository, which allows the chain; tracking first twice keeps one
            // entry for it, so the count is 2.
            repository.Track(first).Track(new Tracked()).Track(first);
            Assert.Equal(2, repository.Count);
            // Disposing an element is enough to drop it from the repository, with no call on the
            // repository.
            first.Dispose();
            Assert.Equal(1, repository.Count);
            repository.DisposeAndClear();
            Assert.Equal(0, repository.Count);
        }

        [Fact]
        public void MultiDictionaryAndMultiDimensionalArrayAndDelegatingCollection()
        {
            var multi = new MultiDictionary<string, int>();
            multi.Add("k", 1);
            multi.AddRange("k", new[] { 2, 3, 4 });
            Assert.True(multi.Remove("k", 1));
            // After removing 1, the predicate matches 2 and 4, leaving only 3; RemoveAll returns
            // true here, where two values go.
            Assert.True(multi.RemoveAll("k", v => v % 2 == 0));
            Assert.Equal(new[] { 3 }, multi["k"]);

            var array = new MultiDimensionalArray<int>(2, 3);
            array[1, 2] = 7;
            // Flat indexing is row-major: [1,2] in a 2 by 3 array is 1*3+2 = 5.
            Assert.Equal(7, array[5]);
            Assert.Equal(6, array.Length);
            // 2 is outside the first dimension, whose size is 2, so the access throws.
            Assert.Throws<IndexOutOfRangeException>(() => array[2, 0]);

            var inner = new List<object>();
            // The collection initializer adds through the string view, and the item lands in the
            // untyped inner list.
            var strings = new DelegatingCollection<string, object>(inner) { "a" };
            Assert.Equal(new object[] { "a" }, inner);
            Assert.True(strings.Contains("a"));
            Assert.Equal(new[] { "a" }, strings.ToList());
        }
    }
}
