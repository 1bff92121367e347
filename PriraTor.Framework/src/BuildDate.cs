/*
 * Exposes a fixed build date through a static read-only property.
 */
using System;

namespace PriraTor
{
  public static class BuildDate
  {
    public static DateTime Date { get { return new DateTime(2018, 7, 9); } }
  }
}
