/*
 * Checks FileNameSort as an IComparer for Array.Sort: digit runs compare as numbers, letter case
 * is ignored and null sorts before any name.
 */
using System;
using System.Linq;
using BelreTra.Util;
using Xunit;

namespace BelreTra.Tests
{
    public class FileNameSortTests
    {
        [Fact]
        public void SortsNamesInNaturalOrderWithNullsFirst()
        {
            var names = new[] { "a10.txt", "b1", null, "a2.txt", "file100", "a1.txt", "file20", "B1" };
            Array.Sort(names, new FileNameSort());
            // B1 and b1 compare equal, so the sort may leave them in either order; lowercasing
            // makes the expectation hold either way, and a2.txt precedes a10.txt because 2 < 10.
            Assert.Equal(new[] { null, "a1.txt", "a2.txt", "a10.txt", "b1", "b1", "file20", "file100" },
                names.Select(n => n == null ? null : n.ToLowerInvariant()));
        }

        [Fact]
        public void CompareTreatsCaseAsEqualAndNullsAsSmallest()
        {
            var sort = new FileNameSort();
            Assert.Equal(0, sort.Compare("B1", "b1"));
            Assert.Equal(0, sort.Compare(null, null));
            Assert.True(sort.Compare(null, "a") < 0);
            Assert.True(sort.Compare("a", null) > 0);
        }
    }
}
