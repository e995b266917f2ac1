/*
 * Stands in for the vendor's utility server: one fix request as the stand-in keeps it in memory.
 */
using System;
using ZENREVEX.Server.Entities.Fixes;

namespace ZenrevexServer
{
    public class FixRequest
    {
        public CreateFixRequestArgs Args { get; set; }
        public byte[] File { get; set; }
        public DateTime? FinishedAt { get; set; }
        public bool Cancelled { get; set; }
    }
}
