/*
 * Round-trips a control-panel command through the library's text format, then prints the machine
 * facts the library reports; each query returns its result or writes it through out or ref
 * arguments.
 */
using System;

namespace RennoLix.RTX64.Utility.Example
{
  /// <summary>
  /// Formats a control-panel command, reads it back, then prints what the library reports about
  /// this machine.
  /// </summary>
  static class Program
  {
    static void Main()
    {
      // Arguments are command, parameter, sender and target; the tests show a null or empty sender
      // would be replaced by the calling assembly's Guid.
      string command = Utility.FormatCplCommand("Start", "Subsystem", "Example", "RTX64");
      Console.WriteLine("Command sent: " + command);
      var message = new Utility.Message(command);
      Console.WriteLine("Command read: {0} {1} from {2} to {3}", message.Command, message.Parameter, message.Sender, message.Target);

      Console.WriteLine("Edition: " + Utility.CheckEdition("RTX64", 4));
      Console.WriteLine("Runtime boot configuration: " + Utility.IsRTX64BootConfiguration());
      Utility.GetNumberOfLogicalCores(out uint cores);
      Console.WriteLine("Logical cores: " + cores);
      Console.WriteLine("Usable RAM: {0} bytes", Utility.LocalMemoryUsableRAM());
      Utility.IsHyperThreadingOn(out bool hyperThreading, out uint physical, out uint logical);
      Console.WriteLine("Hyper-threading: {0} ({1} physical, {2} logical cores)", hyperThreading, physical, logical);
      var cpu = new CPU_ID_INFO { size = 8 };
      // The struct is passed by ref, so the fields printed next are whatever GetCpuIdInfo leaves
      // in cpu.
      Utility.GetCpuIdInfo(ref cpu);
      Console.WriteLine("CPU features: L3 CAT {0}, L2 CAT {1}, MBA {2}, energy-performance bias {3}",
        cpu.CATResID_L3, cpu.CATResID_L2, cpu.CATResID_MBA, cpu.EnergyPerformanceBias);
    }
  }
}
