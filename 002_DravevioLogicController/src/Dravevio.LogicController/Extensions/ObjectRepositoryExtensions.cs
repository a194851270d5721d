/*
 * Finds a repository element of type T whose Name matches the given name exactly, by ordinal
 * comparison, through Get.
 */
using System;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Extensions
{
  public static class ObjectRepositoryExtensions
  {
    public static T GetByName<T>(this IObjectRepository @this, String name) where T : IElement
    {
      return @this.Get<T>(element => element.Name == name);
    }
  }
}
