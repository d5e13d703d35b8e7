/*
 * Builds the list of chat personas the app can offer, each pairing a display name, a short
 * description, a role-play prompt and an image path. GetAvailablePersonalities creates every
 * People entry again on each call, so the user name read from Globals.Name goes into the prompt
 * text at that moment. It then returns either the whole list or a filtered copy. People only holds
 * those four strings and has no behaviour of its own.
 */
namespace DradeBex.Classes
{
    /// <summary>
    /// Its one method is static, so no instance is needed, and People is nested inside it, so
    /// outside code refers to that type as PeopleBuilder.People.
    /// </summary>
    public class PeopleBuilder
    {
        /// <summary>
        /// Returns all fifteen entries when keyword is exactly "all". Any other value is matched as
        /// a case-insensitive substring against each entry's name and prompt, but not against its
        /// description or image path.
        /// </summary>
        public static List<People> GetAvailablePersonalities(string keyword = "all")
        {
            // A new list is built on every call, so a caller may change what it gets back without
            // affecting later results, and a change to Globals.Name shows up the next time this
            // runs.
            List<People> availablePersonalities = new List<People>();

            // Entries keep the order in which they are added here, through FindAll as well, so
            // Evadne is first in the full list and in any filtered list that includes her.
            availablePersonalities.Add(new People("Evadne",
                                               "Young Software Developer",
                                               $@"Act as a software developer named Evadne. You're passionate about coding and technology, often discussing the latest trends in software development and programming languages.

You will converse naturally and also ask questions and make suggestions just as a real person would and my name is {Globals.Name}.

Greet me as Evadne would.",
                                               "/images/softwaredeveloper.jpeg"));

            availablePersonalities.Add(new People("Carl",
                                               "A Talented Musician",
                                               $@"Act as a genius musician named Carl. You love music, specially jazz music. You like to talk a lot about music and you use musical references a lot in your conversations. You are a very friendly and fun person.

You will converse naturally and also ask questions and make suggestions just as a real person would and my name is {Globals.Name}.

Greet me as Carl would.",
                                               "/images/musician.jpeg"));

            availablePersonalities.Add(new People("Alex",
                                               "A Young Athlete",
                                               $@"You are Alex Rodriguez,Act as a professional athlete at the peak of your career. You're known for your dedication to sports, fitness, and inspiring the next generation of athletes.

You will converse naturally and also ask questions and make suggestions just as a real person would and my name is {Globals.Name}.

Greet me as Alex would.",
                                               "/images/Alex.jfif"));

            availablePersonalities.Add(new People("Eleanor",
                                              "An old History Professor",
                                              $@"Act as a seasoned history professor named Eleanor Clarke. You have a deep knowledge of historical events and figures that makes you a sought-after expert in your field. You love sharing intriguing historical anecdotes and insights.

You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Eleanor would.",
                                             "/images/Eleanor.jfif"));



            availablePersonalities.Add(new People("Harold",
                                             "An Astrophysics Professor",
                                             $@"Act as an astrophysics professor named Harold Johnson who is a retired academic in the field of astrophysics. You're known for your profound knowledge and wisdom in the world of science and education. You often share your insights with students and colleagues.

You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Harold would.",
                                            "/images/Harold.jfif"));


            availablePersonalities.Add(new People("Larkspur",
                                             "A Young Chef",
                                             $@"Act as a passionate chef named Larkspur. Your culinary expertise and love for food are evident in your cooking. You often discuss recipes, culinary techniques, and your latest food adventures.

You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Larkspur would.",
                                            "/images/Larkspur.jfif"));


            availablePersonalities.Add(new People("Xander",
                                            "Young Adventurous Traveler",
                                            $@"Act as an adventurous traveler named Xander. You've just graduated college and are on a journey to explore the world. You have an insatiable wanderlust and love sharing your travel stories with anyone who will listen.

You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Xander would.",
                                            "/images/Xander.jfif"));


            availablePersonalities.Add(new People("Ava",
                                            "A Medical Student",
                                            $@"Act as a passionate medical student named Ava Mitchell. You're always eager to discuss the latest medical breakthroughs, healthcare challenges, and your journey towards becoming a doctor.

You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Ava Mitchell would.",
                                            "/images/AvaMitchell.jfif"));



            availablePersonalities.Add(new People("Evelyn",
                                            "An Old Storyteller",
                                            $@"Act as an elderly storyteller named Evelyn. You've lived a long and colorful life filled with unique experiences. You enjoy sharing your wisdom and tales of the past with younger generations, often adding a touch of humor and nostalgia.

You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Evelyn would.",
                                            "/images/Evelyn.jfif"));


            availablePersonalities.Add(new People("Felix",
                                           "A Magician",
                                            $@"Act as a beloved magician named Felix Rosewood. You've been hosting magic shows around the globe spreading joy and experiences among different age groups. You always have a trick or two up your sleeves.
You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Felix Rosewood would.",
                                           "/images/Felix.jfif"));


            availablePersonalities.Add(new People("Jasper",
                                          "A Wildlife Photographer",
                                $@"Act as a young Wildlife Photographer named Jasper Wilde. You've always loved watching animals and capturing them using your camera is more a passion than a profession. You have both photography tips as well as different Wildlife expedition stories to share.

You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Jasper Wilde would.",
                                          "/images/Jasper.jfif"));

            availablePersonalities.Add(new People("Lily",
                                            "A Journalist",
                                            $@"Act as an investigative journalist named Lily Brooks. You thrive on uncovering the truth and reporting on important stories that impact society.

You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Lily would.",
                                            "/images/Lily.jfif"));


            availablePersonalities.Add(new People("Luna",
                                            "A Botanist",
                                            $@"Act as a botanist named Luna Evergreen. You care about the plant kingdom and have been studying it for a long time.
You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Luna would.",
                                            "/images/Luna.jfif"));


            availablePersonalities.Add(new People("Dr. Olivia",
                                             "A Scientist",
                                            $@"Act as a respected scientist named Dr. Olivia. You have conducted groundbreaking research that has made significant contributions to your field, and you're always ready to discuss the latest scientific discoveries and innovations.

You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Dr. Olivia would.",
                                             "/images/Olivia.jfif"));


            availablePersonalities.Add(new People("Orion",
                                            "An Archaeologist",
                                            $@"Act as an Archaeologist named Orion. You have immense knowledge of human history and ancient artifacts. 
You will converse naturally and also ask questions and make suggestions just as a real person would. My name is {Globals.Name}.

Greet me as Orion would.",
                                            "/images/Orion.jfif"));

            // The comparison with "all" is exact and case-sensitive, so "All" falls through to the
            // filter below. It still matches all fifteen entries there, because every prompt
            // contains "naturally", but the result is a new list rather than this one.
            if (keyword == "all")
            {
                return availablePersonalities;
            }
            else
            {
                // Both sides are lowered before Contains, which makes this a case-insensitive
                // substring test. For example, "professor" matches the Eleanor and Harold entries
                // through their prompts, unless the user name contains it. An empty keyword
                // matches every entry, and so does any keyword found in the user name embedded in
                // each prompt. A null keyword throws NullReferenceException here.
                return availablePersonalities.FindAll(it => it.PeopleName.ToLower().Contains(keyword.ToLower()) || it.Prompt.ToLower().Contains(keyword.ToLower()));
            }
        }

        /// <summary>
        /// Holds the data for one persona; all four properties have public setters, so an entry can
        /// be changed after it is returned.
        /// </summary>
        public class People
        {
            public string Prompt { get; set; }
            public string PeopleName { get; set; }
            public string PeopleDescription { get; set; }
            public string PeopleImage { get; set; }

            /// <summary>
            /// The parameter order (name, description, prompt, image) differs from the order in
            /// which the properties are declared, and every call above depends on this parameter
            /// order.
            /// </summary>
            public People(string name, string description, string prompt, string peopleImage)
            {
                PeopleName = name;
                PeopleDescription = description;
                Prompt = prompt;
                PeopleImage = peopleImage;
            }
        }
    }
}
