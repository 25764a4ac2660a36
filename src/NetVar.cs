/*
 * Stores a typed value and calls onValueChanged only when Set receives a value that the default
 * equality comparer sees as different.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Non-generic base, so reflection can match any NetVar field whatever its type argument.
/// </summary>
public class NetVar {}

public class NetVar<T> : NetVar {
  public Action<T> onValueChanged;
  
  private T value;
  private EqualityComparer<T> comparer;

  public NetVar() {
    comparer = System.Collections.Generic.EqualityComparer<T>.Default;
  }
  
  public T Get() {
    return value;
  }

  public void Set(T value) {
    if (comparer.Equals(this.value, value)) {
      return;
    }

    this.value = value;
    
    if (onValueChanged != null) {
      onValueChanged(value);
    }
  }
}
