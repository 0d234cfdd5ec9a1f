namespace System {
  // The library's own delegate types: it takes Fn/Act, not Func/Action.
  public delegate R Fn<out R>();
  public delegate R Fn<in A, out R>(A a);
  public delegate R Fn<in A, in B, out R>(A a, B b);
  public delegate R Fn<in A, in B, in C, in D, in E, out R>(A a, B b, C c, D d, E e);

  public delegate void Act();
  public delegate void Act<in A>(A a);
  public delegate void Act<in A, in B>(A a, B b);
}
