/*
 * Extension methods that search an IDevice tree by predicate and classify a device by substrings
 * of its hardware IDs. Downward searches are depth-first over Children, upward searches follow
 * Parent until it is null, and the ancestor tests reuse the upward walk with Equals.
 */
using System;
using System.Linq;

using IXDEFEN.Devices.Native;

namespace IXDEFEN.Devices
{
    public static class IDeviceRecognizerExtensions
    {
        /// <summary>
        /// Depth-first and pre-order, each child is tested before its subtree is searched. If the
        /// first child X has a matching child Y and the second child Z matches, Y is returned and Z
        /// is never tested. Returns null when nothing matches.
        /// </summary>
        public static IDevice Descendent(this IDevice device, Func<IDevice, bool> predicate)
        {
            foreach (var child in device.Children)
            {
                if (predicate(child))
                {
                    return child;
                }
                else
                {
                    var descendent = Descendent(child, predicate);

                    if (descendent != null)
                    {
                        return descendent;
                    }
                }
            }

            return null;
        }

        public static bool HasDescendent(this IDevice device, Func<IDevice, bool> predicate)
        {
            return Descendent(device, predicate) != null;
        }

        public static IDevice Child(this IDevice device, Func<IDevice, bool> predicate)
        {
            return device.Children.FirstOrDefault(child => predicate(child));
        }

        public static bool HasChild(this IDevice device, Func<IDevice, bool> predicate)
        {
            return Child(device, predicate) != null;
        }

        public static bool IsAncestorOf(this IDevice potentialAncestor, IDevice device)
        {
            // The walk starts at the parent, so a device is never its own ancestor;
            // IsSelfOrAncestorOf adds that case.
            return device.TryFindFirstAncestorDevice(d => d.Equals(potentialAncestor)) != null;
        }

        public static bool IsSelfOrAncestorOf(this IDevice potentialAncestor, IDevice device)
        {
            return device.Equals(potentialAncestor) || device.TryFindFirstAncestorDevice(d => d.Equals(potentialAncestor)) != null;
        }

        public static IDevice TryFindFirstAncestorDevice(this IDevice device, Func<IDevice, bool> recognizerCallback)
        {
            while ((device = device.Parent) != null)
            {
                if (recognizerCallback(device))
                {
                    return device;
                }
            }

            return null;
        }

        /// <summary>
        /// Restarts the upward search from each match, so the result is the topmost matching
        /// ancestor: for a chain A (match), B, C (match), the loop finds A, then C, then null, and
        /// returns C.
        /// </summary>
        public static IDevice TryFindLastAncestorDevice(this IDevice device, Func<IDevice, bool> recognizerCallback)
        {
            IDevice result = null;

            while ((device = device.TryFindFirstAncestorDevice(recognizerCallback)) != null)
            {
                result = device;
            }

            return result;
        }

        public static bool IsDescendentOf(this IDevice potentialDescendent, IDevice device)
        {
            return device.IsAncestorOf(potentialDescendent);
        }

        public static bool IsSoftRAIDVirtualDisk(this IDevice device)
        {
            // Ordinal, case-sensitive substring test on each hardware ID; false when the list is
            // empty.
            return device.HardwareIDs.Any(hwid => hwid.Contains("SoftRAID"));
        }

        public static bool IsAppleRAIDVirtualDisk(this IDevice device)
        {
            return device.HardwareIDs.Any(hwid => hwid.Contains("ApplRAID"));
        }
    }
}
