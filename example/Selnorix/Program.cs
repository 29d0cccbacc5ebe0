// Example: runs the selnorix proxy's pGetcaritapatient on an AppServer and prints its outputs.
using System;

namespace SelnorixExample
{
    public static class Program
    {
        /// <summary>
        /// Returns 1 for a wrong argument count, 2 for any exception, and 0 on success.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: SelnorixExample.exe <url> <operator id> <password> <patient number>");
                return 1;
            }
            try
            {
                // The fourth constructor argument is empty. The operator id and password are
                // passed again to pGetcaritapatient, together with the patient number.
                selnorix app = new selnorix(args[0], args[1], args[2], "");
                string firstName, lastName, address, zip, city, phone, mobile, email, errorText;
                // All nine outputs are filled by the call before any of them is printed.
                app.pGetcaritapatient(args[1], args[2], args[3],
                    out firstName, out lastName, out address, out zip, out city, out phone, out mobile, out email, out errorText);
                Console.WriteLine("First name: " + firstName);
                Console.WriteLine("Last name:  " + lastName);
                Console.WriteLine("Address:    " + address);
                Console.WriteLine("Zip:        " + zip);
                Console.WriteLine("City:       " + city);
                Console.WriteLine("Phone:      " + phone);
                Console.WriteLine("Mobile:     " + mobile);
                Console.WriteLine("E-mail:     " + email);
                Console.WriteLine("Error:      " + errorText);
                // Dispose is reached only on the success path, because an exception goes straight
                // to the catch.
                app.Dispose();
                return 0;
            }
            catch (Exception e)
            {
                // The error message goes to standard output, while the usage text goes to standard
                // error.
                Console.WriteLine(e.Message);
                return 2;
            }
        }
    }
}
