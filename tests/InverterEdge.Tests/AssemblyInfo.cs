// Every test uses the one database inverteredge_v4_0_2, so they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
