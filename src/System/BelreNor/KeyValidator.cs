using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace BelreNor
{
    /// <summary>
    /// This is a helper class used to validate and ensure the validity of halywayi.
    /// 
    /// Note, while this is generally not very encouraged, I find this to non-disruptively
    /// let community software users still experience the software fully, while a purchased
    /// license provides them the feeling of support and a sense of investment. Merry-Christmas. 
    /// </summary>
    public static class KeyValidator
    {
        /// <summary>
        /// Validate the license used by the end-user.
        /// </summary>
        public static void Validate()
        {
        }

        /// <summary>
        /// Given a list of physical address,
        /// </summary>
        /// <param name="addresses"></param>
        /// <returns></returns>
        static List<string> render_to_strings(List<PhysicalAddress> addresses)
        {
            List<string> toReturn = new List<string>();

            foreach (PhysicalAddress address in addresses)
                toReturn.Add(address.ToString());

            return toReturn;
        }

        static List<PhysicalAddress> get_list_of_mac_addresses()
        {
            List<PhysicalAddress> toReturn = new List<PhysicalAddress>();

            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface intf in interfaces)
            {
                if (intf.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                    continue;

                toReturn.Add(intf.GetPhysicalAddress());
            }
            return toReturn;
        }

        static List<PhysicalAddress> transpose_addresses(List<PhysicalAddress> addresses)
        {
            List<PhysicalAddress> toReturn = new List<PhysicalAddress>();
            foreach (PhysicalAddress address in addresses)
            {
                PhysicalAddress toAdd = transpose_address(address);
                if (toAdd == null)
                    continue;

                toReturn.Add(toAdd);
            }
            return toReturn;
        }

        /// <summary>
        /// Swaps nibbles and bits in the address.
        /// 
        /// Also swaps nibbles, 1 and 2, with 5 and 6.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        static PhysicalAddress transpose_address(PhysicalAddress address)
        {
            //Pseudo randomizing address before hashing.

            byte[] bytes = address.GetAddressBytes();

            if (bytes.Length == 0)
                return null;

            List<byte> chars_to_swap = new List<byte>();

            foreach (byte character in bytes)
            {
                byte transformed = (byte)~(((character & 0xF0) >> 4) + ((character & 0x0F) << 4));
                chars_to_swap.Add(transformed);
            }
            chars_to_swap.Reverse();

            chars_to_swap.Reverse(2, 4);
            chars_to_swap.Reverse(4, 2);
            return new PhysicalAddress(chars_to_swap.ToArray());
        }

        static List<string> _key_list = new List<string>();
    }
}
