/*
 * One stored change to a setting. Each instance gets a fresh Guid and a UTC creation time when
 * constructed.
 */
using System;

namespace CustomerShop.Domain.Areas.Setup.Model
{
  public class SettingChangeCommand
  {
    public SettingChangeCommand()
    {
      Created = DateTime.UtcNow;
      CommandId = Guid.NewGuid();
    }
    public int? CustomerId { get; set; }
    public Guid CommandId { get; set; }
    public string Name { get; set; }
    public string JSON { get; set; }
    public DateTime Created { get; set; }
  }
}
