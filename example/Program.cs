namespace HandleRegistry.Example {
    using System;

    public static class Program {
        public static void Main() {
            // The Session is null: one needs msi.dll, and the actions never read it.
            Console.WriteLine(CustomActions.WriteSharedCountLogBeforeRemoveExistingProducts(null));
            Console.WriteLine(CustomActions.WriteSharedCountLogAfterRemoveExistingProducts(null));
        }
    }
}
